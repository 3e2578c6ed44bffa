using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using RvRoomLink;
using RvRoomLink.DataModels;
using RvRoomLink.ViewModels;
using RevitHelpers;
using RevitLinkModels;
using AddinCore;
using RvUtils.Components;
#nullable disable

namespace DataFactory;


/// <summary>
/// Static extension class whose process-wide static fields keep their values across calls and
/// documents; everything else is passed in or read from App.Context and App.CurrentDoc at call
/// time.
/// </summary>
public static class RoomLinkExtensions
{
    /// <summary>
    /// When this holds a collection, GetCategoryItems returns it directly and does not rebuild the
    /// category list.
    /// </summary>
    private static ObservableCollection<CatItem> cachedCategoryItems = null;
    /// <summary>
    /// Zero means "not yet resolved"; EnsureOpeningCategoryIds fills this and windowCategoryId from
    /// the active document before any door or window comparison, and the values then stay for the
    /// life of the process.
    /// </summary>
    private static int doorCategoryId = 0;
    private static int windowCategoryId = 0;
    /// <summary>
    /// Integer ids of the Rooms, Areas and MEP Spaces categories; when the selected category is in
    /// this list, the Collect* methods match elements by their ROOM_PHASE_ID parameter instead of
    /// by phase status.
    /// </summary>
    private static List<int> spatialCategoryIds = new List<int>()
    {
        ElementIdConverter.ToInt(new ElementId(BuiltInCategory.OST_Rooms)),
        ElementIdConverter.ToInt(new ElementId(BuiltInCategory.OST_Areas)),
        ElementIdConverter.ToInt(new ElementId(BuiltInCategory.OST_MEPSpaces))
    };

    /// <summary>
    /// Casts one ray from the spatial element and returns the nearest hit whose category is allowed
    /// for the document it came from, or null when the element has no location or nothing
    /// qualifies. sourcesByHitId is keyed by the reference's ElementId and lists the link contexts
    /// a hit may belong to; categoryIdsBySource gives the allowed category ids per LinkId. A hit id
    /// missing from sourcesByHitId is treated as a host-document element and checked against the
    /// list stored under App.HostLinkId.
    /// </summary>
    public static ElementOffset FindNearestBoundingElement(this SpatialElement spatialElement, ReferenceIntersector intersector, List<LinkTransformContext> linkSources, ExpandDirection direction, Dictionary<ElementId, List<LinkTransformContext>> sourcesByHitId, Dictionary<ElementId, List<ElementId>> categoryIdsBySource)
    {
        if (spatialElement.Location == null)
            return null;
        // The location is read as a LocationPoint and only its X and Y are used; the Z of the ray
        // start is computed below from the level.
        XYZ origin = (spatialElement.Location as LocationPoint).Point;
        // Base elevation is the level's project elevation plus the room or space base offset (zero
        // for other spatial elements).
        double baseElevation = spatialElement.Level.ProjectElevation + spatialElement.GetBaseOffset();
        double computationElevation = spatialElement.Level.GetComputationElevation();
        // rise simplifies so that startZ equals the computation elevation plus 1.0. Example: level
        // elevation 10, base offset 0.5 and computation height 4 give base 10.5, computation 14,
        // rise 4.5 and startZ 15.
        double rise = computationElevation - baseElevation + 1.0;
        double startZ = baseElevation + rise;
        XYZ start = new XYZ(origin.X, origin.Y, startZ);
        // For UpAndDown this is null (see ToDirectionVector), so only Up and Down give a usable
        // ray direction.
        XYZ rayDirection = direction.ToDirectionVector();
        List<ElementOffset> candidates = new List<ElementOffset>();
        foreach (ReferenceWithContext hit in intersector.Find(start, rayDirection))
        {
            Element found = null;
            Reference reference = hit.GetReference();
            // Proximity is measured from the ray start. Adding rise for Up and subtracting it for
            // Down turns it into a distance from the base elevation. Example: start at 15, base
            // 10.5, an Up hit at Z 20 has proximity 5, and 5 + 4.5 = 9.5 = 20 − 10.5. A Down hit
            // lying between base and start ends up negative.
            double proximity = hit.Proximity;
            if (direction == ExpandDirection.Up)
                proximity += rise;
            else if (direction == ExpandDirection.Down)
                proximity -= rise;
            // A hit mapped to several sources is tried against each one, so the same element can
            // be added once per matching source; sources without a category list are skipped.
            if (sourcesByHitId.TryGetValue(reference.ElementId, out List<LinkTransformContext> sources))
            {
                foreach (LinkTransformContext source in sources)
                {
                    if (!categoryIdsBySource.TryGetValue(source.LinkId, out List<ElementId> categoryIds))
                        continue;
                    // Linked documents resolve the reference's LinkedElementId inside the link; a
                    // non-linked source resolves the reference's own ElementId in the active
                    // document.
                    if (source.Document.IsLinked)
                        found = source.Document.GetElement(reference.LinkedElementId);
                    else
                        found = App.Context.ActiveDocument.GetElement(reference.ElementId);
                    // Only elements whose category id is in this source's allowed list become
                    // candidates.
                    if (found == null || !categoryIds.Contains(found.Category.Id))
                        continue;
                    candidates.Add(new ElementOffset
                    {
                        Element = found,
                        Offset = proximity
                    });
                }
            }
            else
            {
                // App.HostLinkId is the key under which the host document's allowed categories are
                // stored; if the host has no entry, the hit is ignored.
                ElementId activeDocumentId = new ElementId((long)App.HostLinkId);
                if (!categoryIdsBySource.TryGetValue(activeDocumentId, out List<ElementId> activeCategoryIds))
                    continue;
                found = App.Context.ActiveDocument.GetElement(reference.ElementId);
                if (found != null && activeCategoryIds.Contains(found.Category.Id))
                {
                    candidates.Add(new ElementOffset
                    {
                        Element = found,
                        Offset = proximity
                    });
                }
            }
        }
        // The smallest adjusted offset wins, so a negative offset (below the base when going up)
        // sorts ahead of any positive one; LINQ OrderBy is stable, so equal offsets keep hit
        // order.
        if (candidates.Count > 0)
            return candidates.OrderBy(candidate => candidate.Offset).First();
        return null;
    }

    /// <summary>
    /// Returns the level's project elevation plus its LEVEL_ROOM_COMPUTATION_HEIGHT value, or just
    /// the elevation when the level has no such parameter.
    /// </summary>
    private static double GetComputationElevation(this Level level)
    {
        double projectElevation = level.ProjectElevation;
        Parameter parameter = level.get_Parameter(BuiltInParameter.LEVEL_ROOM_COMPUTATION_HEIGHT);
        if (parameter != null)
            projectElevation += parameter.AsDouble();
        return projectElevation;
    }

    /// <summary>
    /// Space is tested before Room; any other spatial element, such as an Area, yields 0.0.
    /// </summary>
    public static double GetBaseOffset(this SpatialElement spatialElement)
    {
        Autodesk.Revit.DB.Mechanical.Space space = spatialElement as Autodesk.Revit.DB.Mechanical.Space;
        if (space != null)
            return space.BaseOffset;
        Autodesk.Revit.DB.Architecture.Room room = spatialElement as Autodesk.Revit.DB.Architecture.Room;
        return room != null ? room.BaseOffset : 0.0;
    }

    /// <summary>
    /// Maps Up to +Z and Down to −Z; UpAndDown, and any value not listed, falls through and returns
    /// null.
    /// </summary>
    public static XYZ ToDirectionVector(this ExpandDirection direction)
    {
        switch (direction)
        {
            case ExpandDirection.Up:
                return XYZ.BasisZ;
            case ExpandDirection.Down:
                return -XYZ.BasisZ;
            case ExpandDirection.UpAndDown:
                break;
        }
        return null;
    }

    /// <summary>
    /// Builds an intersector that reports whole Floor, Ceiling and RoofBase elements seen in the
    /// given 3D view. It also finds references inside Revit links; for those the reference's
    /// ElementId is the link instance and LinkedElementId is the element inside it, which is how
    /// FindNearestBoundingElement resolves hits.
    /// </summary>
    public static ReferenceIntersector CreateRoomReferenceIntersector(this View3D view) => 
        new ReferenceIntersector(new LogicalOrFilter(new List<ElementFilter>() {
          new ElementClassFilter(typeof (Floor)), 
          new ElementClassFilter(typeof (Autodesk.Revit.DB.Ceiling)), 
          new ElementClassFilter(typeof (RoofBase))
        }), FindReferenceTarget.Element, view)
        {
            FindReferencesInRevitLinks = true
        };

    /// <summary>
    /// Picks the category chosen on a bridge. ParameterBridgeItem exposes SelectedCat directly.
    /// Container and expanding container bridges map their selected ContainerType through
    /// ToCatItem. Any other bridge type yields null.
    /// </summary>
    public static CatItem GetSelectedCategory(this BaseParameterBridge bridge)
    {
        CatItem selectedCategory = null;
        ParameterBridgeItem parameterBridgeItem = bridge as ParameterBridgeItem;
        if (parameterBridgeItem != null)
        {
            selectedCategory = parameterBridgeItem.SelectedCat;
        }
        else
        {
            ContainerParameterBridge containerParameterBridge = bridge as ContainerParameterBridge;
            if (containerParameterBridge != null)
            {
                // SelectedContainerTypeIndex must be a valid index into ContainerTypes here and in
                // the expanding branch below.
                ContainerType containerType = containerParameterBridge.ContainerTypes[containerParameterBridge.SelectedContainerTypeIndex];
                selectedCategory = containerType.ToCatItem();
            }
            else
            {
                ExpandingContainerBridge expandingContainerBridge = bridge as ExpandingContainerBridge;
                if (expandingContainerBridge != null)
                {
                    ContainerType containerType = expandingContainerBridge.ContainerTypes[expandingContainerBridge.SelectedContainerTypeIndex];
                    selectedCategory = containerType.ToCatItem();
                }
            }
        }
        return selectedCategory;
    }

    /// <summary>
    /// ElementLinkBridge and BoundingElementBridge both expose SelectedCat; any other link bridge
    /// type yields null.
    /// </summary>
    public static CatItem GetSelectedLinkCategory(this BaseLinkBridge bridge)
    {
        CatItem selectedCategory = null;
        ElementLinkBridge elementLinkBridge = bridge as ElementLinkBridge;
        if (elementLinkBridge != null)
        {
            selectedCategory = elementLinkBridge.SelectedCat;
        }
        else
        {
            BoundingElementBridge boundingElementBridge = bridge as BoundingElementBridge;
            if (boundingElementBridge != null)
                selectedCategory = boundingElementBridge.SelectedCat;
        }
        return selectedCategory;
    }

    /// <summary>
    /// Builds the category picker list: two pseudo entries for "all categories" and "current
    /// selection", then every category that is bindable or is the Assemblies category. The whole
    /// list is sorted by Name, so the pseudo entries land wherever their names sort rather than at
    /// the top.
    /// </summary>
    public static ObservableCollection<CatItem> GetCategoryItems(this Document document)
    {
        if (cachedCategoryItems != null)
            return cachedCategoryItems;
        ElementId assemblyCategoryId = new ElementId(BuiltInCategory.OST_Assemblies);
        List<CatItem> list = new List<CatItem>()
        {
            new CatItem()
            {
                // Negative ids mark the pseudo entries; CollectElementIds and
                // GetCategoryParamItems recognise them by Name, comparing against
                // App.AllCategoriesName and App.CurrentSelectionName.
                IdInt = -1,
                Name = App.AllCategoriesName
            },
            new CatItem()
            {
                IdInt = -2,
                Name = App.CurrentSelectionName
            }
        };
        foreach (Category category in document.Settings.Categories)
        {
            // Assemblies are let through even though the bindable check alone might reject them;
            // all other categories must pass CategoryExtensions.IsBindableCategory.
            if (category.Id != assemblyCategoryId && !CategoryExtensions.IsBindableCategory(category))
                continue;
            list.Add(new CatItem()
            {
                IdInt = ElementIdConverter.ToInt(category.Id),
                Name = category.Name
            });
        }
        list = list.OrderBy(item => item.Name).ToList();
        return new ObservableCollection<CatItem>(list);
    }

    /// <summary>
    /// Space maps to the MEP Spaces category and Room to the Rooms category, with IdInt set to the
    /// BuiltInCategory value cast to int; any other container type returns null.
    /// </summary>
    public static CatItem ToCatItem(this ContainerType containerType)
    {
        if (containerType == ContainerType.Space)
        {
            return new CatItem()
            {
                Name = ContainerType.Space.ToString(),
                IdInt = (int)BuiltInCategory.OST_MEPSpaces
            };
        }
        else if (containerType == ContainerType.Room)
        {
            return new CatItem()
            {
                Name = ContainerType.Room.ToString(),
                IdInt = (int)BuiltInCategory.OST_Rooms
            };
        }
        return null;
    }

    /// <summary>
    /// Produces the probe points used to locate the element's room or space. The exact runtime type
    /// chooses the branch: FamilyInstance, Railing, MEPSystem (recursing into members) or Floor. If
    /// none yields a point, a fallback uses the element's Location and then its geometry centre.
    /// Finally, when UsePointOnLevel is set, a point at the level's elevation is added. Centres are
    /// read from and written to locationCache by element id, and wallWidths feeds the search radius
    /// for wall-hosted instances.
    /// </summary>
    public static List<XYZ> GetCalculationPoints(this Element element, PointPlacement placement, Dictionary<ElementId, double> wallWidths, Dictionary<int, XYZ> locationCache)
    {
        XYZ offset = placement.Offset;
        double tolerance = placement.Tolerance;
        bool nudgeUp = placement.NudgeUp;
        bool nudgeBack = placement.NudgeBack;
        bool nudgeDown = placement.NudgeDown;
        bool guessPoints = placement.GuessPoints;
        bool nudgeLeft = placement.NudgeLeft;
        bool nudgeFront = placement.NudgeFront;
        bool nudgeRight = placement.NudgeRight;
        bool usePointOnLevel = placement.UsePointOnLevel;
        List<XYZ> list = new List<XYZ>();
        XYZ facing = null;
        XYZ hand = null;
        // GetType() equality is used below, so subclasses of FamilyInstance or Railing do not
        // enter those branches, unlike the MEPSystem and Floor checks, which use as-casts.
        Type elementType = element.GetType();
        // location starts as the anchor point and is replaced by a computed centre when one is
        // found; the level-point step at the end projects whichever value it holds.
        XYZ location = element.GetElementAnchorPoint();
        if (elementType == typeof (FamilyInstance))
        {
            FamilyInstance familyInstance = element as FamilyInstance;
            Element host = familyInstance.Host;
            // A null host or a non-wall host gives the 50 mm default from GetWallSearchRadius;
            // walls give a width-based radius.
            double searchRadius = host.GetWallSearchRadius(wallWidths);
            facing = familyInstance.FacingOrientation;
            hand = familyInstance.HandOrientation;
            // When the facing direction coincides with the offset direction, facing and hand are
            // rebuilt perpendicular to the offset with two cross products. Without this, the
            // sideways nudges would point along the vertical offset instead of across it.
            if (facing.IsAlmostEqualTo(offset.Normalize()))
            {
                facing = hand.CrossProduct(offset).Normalize();
                hand = facing.CrossProduct(offset).Normalize();
            }
            IList<XYZ> spatialElementFromPts = null;
            // GetSpatialElementFromToCalculationPoints can throw InvalidOperationException; it is
            // swallowed, the points stay null, and the single calculation point or guess branch is
            // tried instead.
            if (familyInstance.HasSpatialElementFromToCalculationPoints)
            {
                try
                {
                    spatialElementFromPts = familyInstance.GetSpatialElementFromToCalculationPoints();
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException)
                {
                }
            }
            if (spatialElementFromPts != null)
            {
                // Index 0 is the from-side point and index 1 the to-side point; only vertical
                // nudges are applied to them.
                XYZ fromPoint = spatialElementFromPts[0];
                XYZ toPoint = spatialElementFromPts[1];
                // UseFromRoom puts the from point first and adds the to point only when
                // UseToRoomAsFallBack is set. UseToRoom below mirrors this, so with both options
                // on, both sides appear twice. With neither on, nothing is added here and the
                // fallback after the type branches runs.
                if (App.CurrentDoc.OptionsModel.UseFromRoom)
                {
                    list.Add(fromPoint);
                    if (nudgeUp)
                        list.Add(fromPoint + offset);
                    if (nudgeDown)
                        list.Add(fromPoint - offset);
                    if (App.CurrentDoc.OptionsModel.UseToRoomAsFallBack)
                    {
                        list.Add(toPoint);
                        if (nudgeUp)
                            list.Add(toPoint + offset);
                        if (nudgeDown)
                            list.Add(toPoint - offset);
                    }
                }
                if (App.CurrentDoc.OptionsModel.UseToRoom)
                {
                    list.Add(toPoint);
                    if (nudgeUp)
                        list.Add(toPoint + offset);
                    if (nudgeDown)
                        list.Add(toPoint - offset);
                    if (App.CurrentDoc.OptionsModel.UseFromRoomAsFallBack)
                    {
                        list.Add(fromPoint);
                        if (nudgeUp)
                            list.Add(fromPoint + offset);
                        if (nudgeDown)
                            list.Add(fromPoint - offset);
                    }
                }
            }
            else if (familyInstance.HasSpatialElementCalculationPoint)
            {
                // diagonal1 and diagonal2 are not normalized; when facing and hand are
                // perpendicular unit vectors, each has length about 1.41, so diagonal points land
                // about 1.41 × searchRadius away.
                XYZ diagonal1 = facing + hand;
                XYZ diagonal2 = facing - hand;
                XYZ calculationPoint = familyInstance.GetSpatialElementCalculationPoint();
                list.Add(calculationPoint);
                if (nudgeUp)
                    list.Add(calculationPoint + offset);
                if (nudgeDown)
                    list.Add(calculationPoint - offset);
                // Each enabled direction adds four points: raised and lowered by offset, at one
                // and two search radii along that direction. Front is +facing, back −facing, left
                // −hand and right +hand. Example: radius 0.75 and front adds calculation point ±
                // offset + facing × 0.75 and ± offset + facing × 1.5.
                if (nudgeFront)
                {
                    list.Add(calculationPoint + offset + facing * searchRadius);
                    list.Add(calculationPoint - offset + facing * searchRadius);
                    list.Add(calculationPoint + offset + facing * searchRadius * 2.0);
                    list.Add(calculationPoint - offset + facing * searchRadius * 2.0);
                }
                if (nudgeBack)
                {
                    list.Add(calculationPoint + offset - facing * searchRadius);
                    list.Add(calculationPoint - offset - facing * searchRadius);
                    list.Add(calculationPoint + offset - facing * searchRadius * 2.0);
                    list.Add(calculationPoint - offset - facing * searchRadius * 2.0);
                }
                if (nudgeLeft)
                {
                    list.Add(calculationPoint + offset - hand * searchRadius);
                    list.Add(calculationPoint - offset - hand * searchRadius);
                    list.Add(calculationPoint + offset - hand * searchRadius * 2.0);
                    list.Add(calculationPoint - offset - hand * searchRadius * 2.0);
                }
                if (nudgeRight)
                {
                    list.Add(calculationPoint + offset + hand * searchRadius);
                    list.Add(calculationPoint - offset + hand * searchRadius);
                    list.Add(calculationPoint + offset + hand * searchRadius * 2.0);
                    list.Add(calculationPoint - offset + hand * searchRadius * 2.0);
                }
                // Diagonals need both adjacent directions. Front-right uses facing+hand,
                // front-left facing−hand, back-right −(facing−hand) and back-left −(facing+hand),
                // each raised and lowered by offset.
                if (nudgeFront & nudgeRight)
                {
                    list.Add(calculationPoint + offset + diagonal1 * searchRadius);
                    list.Add(calculationPoint - offset + diagonal1 * searchRadius);
                }
                if (nudgeFront & nudgeLeft)
                {
                    list.Add(calculationPoint + offset + diagonal2 * searchRadius);
                    list.Add(calculationPoint - offset + diagonal2 * searchRadius);
                }
                if (nudgeBack & nudgeRight)
                {
                    list.Add(calculationPoint + offset - diagonal2 * searchRadius);
                    list.Add(calculationPoint - offset - diagonal2 * searchRadius);
                }
                if (nudgeBack & nudgeLeft)
                {
                    list.Add(calculationPoint + offset - diagonal1 * searchRadius);
                    list.Add(calculationPoint - offset - diagonal1 * searchRadius);
                }
            }
            else
            {
                // Guessing applies only to wall-hosted instances when GuessPoints is on; other
                // hosts fall through to the Location-based fallback.
                if (host != null & guessPoints)
                {
                    if (host.GetType() == typeof (Wall))
                    {
                        int idInt = ElementIdConverter.ToInt(familyInstance.Id);
                        XYZ center = null;
                        // The centre is computed once per element id and reused from locationCache
                        // on later calls within the same batch.
                        if (!locationCache.TryGetValue(idInt, out center))
                        {
                            center = familyInstance.GetElementCenter();
                        }
                        if (center != null)
                        {
                            locationCache[idInt] = center;
                            location = center;
                            // The two guesses sit one search radius either side of the instance
                            // centre along facing: outer in front of the wall, inner behind it.
                            XYZ shift = facing * searchRadius;
                            XYZ outerPoint = center + shift;
                            XYZ innerPoint = center - shift;
                            // UseFromRoom tries the inner point first, with the outer point as
                            // fallback only if UseToRoomAsFallBack is set; otherwise outer comes
                            // first with inner as optional fallback. Only upward nudges apply to
                            // these guessed points.
                            if (App.CurrentDoc.OptionsModel.UseFromRoom)
                            {
                                list.Add(innerPoint);
                                if (nudgeUp)
                                    list.Add(innerPoint + offset);
                                if (App.CurrentDoc.OptionsModel.UseToRoomAsFallBack)
                                {
                                    list.Add(outerPoint);
                                    if (nudgeUp)
                                        list.Add(outerPoint + offset);
                                }
                            }
                            else
                            {
                                list.Add(outerPoint);
                                if (nudgeUp)
                                    list.Add(outerPoint + offset);
                                if (App.CurrentDoc.OptionsModel.UseFromRoomAsFallBack)
                                {
                                    list.Add(innerPoint);
                                    if (nudgeUp)
                                        list.Add(innerPoint + offset);
                                }
                            }
                        }
                    }
                }
            }
        }
        else if (elementType == typeof (Autodesk.Revit.DB.Architecture.Railing))
        {
            // Railings are probed at the geometry centres of their dependent model elements, then
            // at the midpoint of each path curve moved to the mean height of those centres.
            // Example: centres at Z 3.0 and 3.4 put every path midpoint at Z 3.2. With no
            // dependent points, path midpoints are skipped.
            Autodesk.Revit.DB.Architecture.Railing railing = element as Autodesk.Revit.DB.Architecture.Railing;
            List<double> heights = new List<double>();
            foreach (XYZ xyz in railing.GetDependentElementPoints())
            {
                list.Add(xyz);
                heights.Add(xyz.Z);
            }
            if (heights.Count > 0)
            {
                double averageHeight = heights.Sum() / heights.Count;
                foreach (Curve curve in railing.GetPath())
                {
                    XYZ xyz = curve.Evaluate(0.5, true);
                    list.Add(new XYZ(xyz.X, xyz.Y, averageHeight));
                }
            }
        }
        else
        {
            // MEP systems collect points from their base equipment, their Elements and the duct or
            // piping network, recursing with the same placement and caches. BaseEquipment may be
            // null and is dropped, and an element listed twice contributes its points twice.
            Autodesk.Revit.DB.MEPSystem mepSystem = element as Autodesk.Revit.DB.MEPSystem;
            if (mepSystem != null)
            {
                List<Element> members = new List<Element>()
                {
                    mepSystem.BaseEquipment
                };
                foreach (Element member in mepSystem.Elements)
                    members.Add(member);
                Autodesk.Revit.DB.Mechanical.MechanicalSystem mechanicalSystem = mepSystem as Autodesk.Revit.DB.Mechanical.MechanicalSystem;
                if (mechanicalSystem != null)
                {
                    foreach (Element member in mechanicalSystem.DuctNetwork)
                        members.Add(member);
                }
                else
                {
                    Autodesk.Revit.DB.Plumbing.PipingSystem pipingSystem = mepSystem as Autodesk.Revit.DB.Plumbing.PipingSystem;
                    if (pipingSystem != null)
                    {
                        foreach (Element member in pipingSystem.PipingNetwork)
                            members.Add(member);
                    }
                }
                List<Element> existingMembers = members.Where<Element>(elem => elem != null).ToList<Element>();
                existingMembers.ForEach(elem => list.AddRange(elem.GetCalculationPoints(placement, wallWidths, locationCache)));
            }
            else
            {
                Autodesk.Revit.DB.Floor floor = element as Autodesk.Revit.DB.Floor;
                if (floor != null)
                {
                    // Each top face is evaluated at parameter (0.5, 0.5); only when nudgeUp is set
                    // are a raised copy and its world-axis shifts added.
                    foreach (Reference topFace in HostObjectUtils.GetTopFaces(floor))
                    {
                        Autodesk.Revit.DB.Face face = floor.GetGeometryObjectFromReference(topFace) as Autodesk.Revit.DB.Face;
                        XYZ xyz = face.Evaluate(new UV(0.5, 0.5));
                        list.Add(xyz);
                        if (nudgeUp)
                        {
                            // The sideways shifts reuse the vertical offset's length along world
                            // axes, not element orientation: front +X, back −X, left +Y and right
                            // −Y.
                            double length = offset.GetLength();
                            XYZ raised = xyz + offset;
                            list.Add(raised);
                            if (nudgeFront)
                                list.Add(raised + XYZ.BasisX * length);
                            if (nudgeBack)
                                list.Add(raised - XYZ.BasisX * length);
                            if (nudgeLeft)
                                list.Add(raised + XYZ.BasisY * length);
                            if (nudgeRight)
                                list.Add(raised - XYZ.BasisY * length);
                        }
                    }
                }
            }
        }
        // Runs only when no type-specific branch produced a point.
        if (list.Count == 0)
        {
            Location elementLocation = element.Location;
            double halfWidth = -1.0;
            XYZ side = null;
            if (elementLocation != null)
            {
                Type locationType = elementLocation.GetType();
                if (locationType == typeof (LocationPoint))
                {
                    XYZ point = (elementLocation as LocationPoint).Point;
                    list.Add(point);
                    if (nudgeUp)
                        list.Add(point + offset);
                    if (nudgeDown)
                        list.Add(point - offset);
                    // facing and hand are set only in the FamilyInstance branch, so these sideways
                    // nudges apply only to family instances that reached this fallback; the shift
                    // is the tolerance converted from millimetres to feet.
                    if (facing != null)
                    {
                        XYZ xyz = facing * AppServices.AssemblyHelper.MillimetersToFeet(tolerance);
                        if (nudgeFront)
                        {
                            list.Add(point + xyz);
                            if (nudgeUp)
                                list.Add(point + xyz + offset);
                            if (nudgeDown)
                                list.Add(point + xyz - offset);
                        }
                        if (nudgeBack)
                        {
                            list.Add(point - xyz);
                            if (nudgeUp)
                                list.Add(point - xyz + offset);
                            if (nudgeDown)
                                list.Add(point - xyz - offset);
                        }
                    }
                    if (hand != null)
                    {
                        XYZ xyz = hand * AppServices.AssemblyHelper.MillimetersToFeet(tolerance);
                        if (nudgeRight)
                        {
                            list.Add(point + xyz);
                            if (nudgeUp)
                                list.Add(point + xyz + offset);
                            if (nudgeDown)
                                list.Add(point + xyz - offset);
                        }
                        if (nudgeLeft)
                        {
                            list.Add(point - xyz);
                            if (nudgeUp)
                                list.Add(point - xyz + offset);
                            if (nudgeDown)
                                list.Add(point - xyz - offset);
                        }
                    }
                }
                else if (locationType == typeof (LocationCurve))
                {
                    // Curve-based elements are sampled at normalized parameters 0.25, 0.5 and
                    // 0.75; the tangent comes from the derivative transform's BasisX, and Z ×
                    // tangent gives a horizontal normal.
                    Curve curve = (elementLocation as LocationCurve).Curve;
                    foreach (double parameter in new double[] { 0.25, 0.5, 0.75 })
                    {
                        XYZ curvePoint = curve.Evaluate(parameter, true);
                        Transform transform = curve.ComputeDerivatives(parameter, true);
                        XYZ normalize = transform.BasisX.Normalize();
                        XYZ normal = XYZ.BasisZ.CrossProduct(normalize).Normalize();
                        // Side distance is half the tolerance, plus half the wall type width for
                        // walls, so side points land just outside each face of the wall. Walls
                        // also lift every sample by their base offset parameter plus 1500 mm.
                        double distance = AppServices.AssemblyHelper.MillimetersToFeet(tolerance / 2.0);
                        Wall wall = element as Wall;
                        if (wall != null)
                        {
                            // Setting halfWidth away from −1.0 marks that a wall curve was
                            // handled, which keeps the centre fallback below from also running.
                            halfWidth = wall.WallType.Width / 2.0;
                            distance += halfWidth;
                            double baseOffset = wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
                            baseOffset += AppServices.AssemblyHelper.MillimetersToFeet(1500.0);
                            curvePoint = curvePoint + new XYZ(0.0, 0.0, baseOffset);
                        }
                        // The unshifted curve point is always added; side points are added only
                        // with a vertical nudge, one on each side.
                        side = normal * distance;
                        list.Add(curvePoint);
                        if (nudgeUp)
                        {
                            list.Add(curvePoint + side + offset);
                            list.Add(curvePoint - side + offset);
                        }
                        if (nudgeDown)
                        {
                            list.Add(curvePoint + side - offset);
                            list.Add(curvePoint - side - offset);
                        }
                    }
                }
            }
            // Runs when the Location fallback gave nothing, or when the element was not a Wall
            // with a LocationCurve. That includes point-located elements, so they also get their
            // geometry centre appended.
            if (list.Count == 0 || halfWidth == -1.0)
            {
                int idInt = ElementIdConverter.ToInt(element.Id);
                XYZ center = null;
                // As in the guessed-point branch, the centre is cached per element id, and
                // location is updated so the level point below uses the centre.
                if (!locationCache.TryGetValue(idInt, out center))
                {
                    center = element.GetElementCenter();
                }
                if (center != null)
                {
                    locationCache[idInt] = center;
                    location = center;
                    list.Add(center);
                    // With a recorded wall half-width, points go at one half, one and two times
                    // the side vector each way, raised or lowered by offset. Otherwise world-axis
                    // nudges by the offset length are used, as for floors.
                    if (halfWidth != -1.0)
                    {
                        if (nudgeUp)
                        {
                            list.Add(center + side / 2.0 + offset);
                            list.Add(center - side / 2.0 + offset);
                            list.Add(center + side + offset);
                            list.Add(center - side + offset);
                            list.Add(center + side * 2.0 + offset);
                            list.Add(center - side * 2.0 + offset);
                        }
                        if (nudgeDown)
                        {
                            list.Add(center + side / 2.0 - offset);
                            list.Add(center - side / 2.0 - offset);
                            list.Add(center + side - offset);
                            list.Add(center - side - offset);
                            list.Add(center + side * 2.0 - offset);
                            list.Add(center - side * 2.0 - offset);
                        }
                    }
                    else
                    {
                        double length = offset.GetLength();
                        if (nudgeUp)
                            list.Add(center + offset);
                        if (nudgeDown)
                            list.Add(center - offset);
                        if (nudgeFront)
                            list.Add(center + XYZ.BasisX * length);
                        if (nudgeBack)
                            list.Add(center - XYZ.BasisX * length);
                        if (nudgeLeft)
                            list.Add(center + XYZ.BasisY * length);
                        if (nudgeRight)
                            list.Add(center - XYZ.BasisY * length);
                    }
                }
                else
                {
                    // When no geometry centre can be found, the centres of the element's dependent
                    // model elements are used instead.
                    foreach (XYZ xyz in element.GetDependentElementPoints())
                        list.Add(xyz);
                }
            }
        }
        // Adds a point at the level's project elevation under the current location, lifted by
        // offset, plus world-axis nudges. Example: location (5, 8, 30), level elevation 12 and
        // offset (0, 0, 0.3) add (5, 8, 12.3).
        if (usePointOnLevel && location != null)
        {
            ElementId levelId = element.GetElementLevelId();
            if (levelId != null)
            {
                Element levelElement = element.Document.GetElement(levelId);
                if (levelElement != null)
                {
                    Autodesk.Revit.DB.Level level = levelElement as Autodesk.Revit.DB.Level;
                    if (level != null)
                    {
                        XYZ xyz = new XYZ(location.X, location.Y, level.ProjectElevation) + offset;
                        list.Add(xyz);
                        double length = offset.GetLength();
                        if (nudgeFront)
                            list.Add(xyz + XYZ.BasisX * length);
                        if (nudgeBack)
                            list.Add(xyz - XYZ.BasisX * length);
                        if (nudgeLeft)
                            list.Add(xyz + XYZ.BasisY * length);
                        if (nudgeRight)
                            list.Add(xyz - XYZ.BasisY * length);
                    }
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Finds the room or space holding an element for one phase. The first step applies only when
    /// enabled and the element is a family instance created in that phase: the instance's own room
    /// or space properties are used, but only if the result is among the host source's collected
    /// ids. Otherwise the element's calculation points are probed in each link source in list
    /// order. The first source with any hit supplies the spatial element that the most points fell
    /// in. Returns null when nothing matches.
    /// </summary>
    public static SpatialElement FindSpatialElementForPhase(this Element element, Phase phase,
      PointPlacement placement,
      bool useCheckedFamInstPhase,
      List<LinkTransformContext> linkSources,
      Dictionary<ElementId, double> wallWidths,
      Dictionary<int, XYZ> locationCache)
    {
        // Door and window detection below compares against the static ids, so they are resolved
        // before any comparison.
        EnsureOpeningCategoryIds();
        SpatialElement spatialElementOut = null;
        FamilyInstance familyInstance = null;
        // familyInstance is assigned inside the condition and stays null unless the option is on
        // and the element is a family instance; CreatedPhaseId must equal this exact phase.
        bool createdInPhase = useCheckedFamInstPhase && (familyInstance = element as FamilyInstance) != null && familyInstance.CreatedPhaseId == phase.Id;
        if (createdInPhase)
        {
            ElementOnPhaseStatus phaseStatus = familyInstance.GetPhaseStatus(phase.Id);
            // Only Existing or New status in the phase allows the shortcut; any other status goes
            // straight to point probing.
            if (phaseStatus == ElementOnPhaseStatus.Existing || phaseStatus == ElementOnPhaseStatus.New)
            {
                Category category = familyInstance.Category;
                int? categoryId = category == null ? (int?) null : ElementIdConverter.ToInt(category.Id);
                // First() needs at least one source whose document is not linked and throws
                // otherwise; its ElementIds are the host rooms or spaces the user selected.
                List<ElementId> activeElementIds = linkSources.First(source => !source.Document.IsLinked).ElementIds;
                // containerType is null when no source is flagged as the host document; then
                // neither lookup runs and point probing decides.
                ContainerType? containerType = linkSources.Where(source => source.IsHostDocument).FirstOrDefault()?.ContainerType;
                bool isRoom = containerType == ContainerType.Room;
                SpatialElement spatialElement = null;
                // In room mode, doors and windows use the from-room or the to-room per
                // UseFromRoom, with no fallback to the other side in this step; other instances
                // use get_Room or get_Space.
                if (isRoom && (categoryId == doorCategoryId || categoryId == windowCategoryId))
                {
                    if (App.CurrentDoc.OptionsModel.UseFromRoom)
                        spatialElement = familyInstance.get_FromRoom(phase);
                    else
                        spatialElement = familyInstance.get_ToRoom(phase);
                }
                else
                {
                    if (containerType == ContainerType.Room)
                        spatialElement = familyInstance.get_Room(phase);
                    else if (containerType == ContainerType.Space)
                        spatialElement = familyInstance.get_Space(phase);
                }
                // A spatial element the user did not select is rejected, even though Revit
                // reported it, and point probing runs instead.
                if (spatialElement != null && activeElementIds.Contains(spatialElement.Id))
                    spatialElementOut = spatialElement;
            }
        }
        if (spatialElementOut == null)
        {
            // Points are computed once in the element's own coordinates and mapped into each
            // source through the inverse of that source's transform.
            List<XYZ> points = element.GetCalculationPoints(placement, wallWidths, locationCache);
            foreach (LinkTransformContext link in linkSources)
            {
                // Sources are tried in list order and the first to yield a result wins, so the
                // order of linkSources is a priority order.
                if (spatialElementOut != null)
                    break;
                Document document = link.Document;
                if (document == null || !document.IsValidObject)
                    continue;
                Dictionary<int, int> hitCounts = new Dictionary<int, int>();
                foreach (XYZ origPoint in points)
                {
                    XYZ uvPoint = origPoint;
                    if (link.Transform != Transform.Identity)
                        uvPoint = link.Transform.Inverse.OfPoint(origPoint);
                    SpatialElement spatialElement = null;
                    // Every phase of the source is tried, and the last one in the list that
                    // returns an accepted element sets the result for this point. A room outside
                    // link.ElementIds is ignored.
                    foreach (Phase linkPhase in link.Phases)
                    {
                        if (linkPhase != null && linkPhase.IsValidObject)
                        {
                            SpatialElement roomAtPoint = null;
                            if (link.ContainerType == ContainerType.Room)
                                roomAtPoint = document.GetRoomAtPoint(uvPoint, linkPhase);
                            else if (link.ContainerType == ContainerType.Space)
                                roomAtPoint = document.GetSpaceAtPoint(uvPoint, linkPhase);
                            if (roomAtPoint != null && link.ElementIds.Contains(roomAtPoint.Id))
                                spatialElement = roomAtPoint;
                        }
                    }
                    if (spatialElement != null)
                    {
                        // Each point adds one vote for the spatial element it hit.
                        int key = ElementIdConverter.ToInt(spatialElement.Id);
                        if (hitCounts.ContainsKey(key))
                            hitCounts[key] = hitCounts[key] + 1;
                        else
                            hitCounts[key] = 1;
                    }
                }
                // Counts are sorted ascending and the last entry, the most votes, is taken.
                // Example: five points with three hits in one room and two in another pick the
                // first room. Among equal counts, List.Sort does not fix which entry ends up last.
                if (hitCounts.Count > 0)
                {
                    List<KeyValuePair<int, int>> sortedCounts = hitCounts.ToList<KeyValuePair<int, int>>();
                    sortedCounts.Sort((first, second) => first.Value.CompareTo(second.Value));
                    // The id is resolved in the source's own document, so a room in a link is
                    // returned as that link's element.
                    spatialElementOut = document.GetElement(new ElementId((long) sortedCounts.Last<KeyValuePair<int, int>>().Key)) as SpatialElement;
                }
            }
        }
        return spatialElementOut;
    }

    /// <summary>
    /// Locates the active-document room or space holding an element from linkSource, using the
    /// container type selected on paramBridge. Host-document family instances may first use their
    /// own room or space properties, trying targetPhases in order and returning the first non-null
    /// result. Otherwise each calculation point is moved into host coordinates and probed through
    /// the bridge's target phases, and the spatial element with the most hits is returned.
    /// </summary>
    public static SpatialElement FindSpatialElementInContainer(
     this Element element,
     ContainerParameterBridge paramBridge,
     List<Phase> targetPhases,
     bool useCheckedFamInstPhase,
     PointPlacement placement,
     LinkTransformContext linkSource,
     Dictionary<ElementId, double> wallWidths,
     Dictionary<int, XYZ> locationCache)
    {
        EnsureOpeningCategoryIds();
        Document document = App.Context.ActiveDocument;
        SpatialElement spatialElementOut = null;
        ContainerType containerType = paramBridge.ContainerTypes[paramBridge.SelectedContainerTypeIndex];
        FamilyInstance familyInstance = null;
        // The property shortcut is limited to elements whose document is not linked, since the
        // properties are evaluated in the element's own document.
        bool checkFamilyInstance = useCheckedFamInstPhase && !element.Document.IsLinked && (familyInstance = element as FamilyInstance) != null;
        if (checkFamilyInstance)
        {
            Category category = familyInstance.Category;
            int? categoryId = category == null ? (int?) null : ElementIdConverter.ToInt(category.Id);
            foreach (Phase phase in targetPhases)
            {
                ElementOnPhaseStatus phaseStatus = familyInstance.GetPhaseStatus(phase.Id);
                if (phaseStatus != ElementOnPhaseStatus.Existing && phaseStatus != ElementOnPhaseStatus.New)
                    continue;
                // Doors and windows in room mode use the from-room or to-room per UseFromRoom;
                // everything else uses get_Room or get_Space, depending on the container type.
                bool isOpening = containerType == ContainerType.Room && (categoryId == doorCategoryId || categoryId == windowCategoryId);
                if (isOpening)
                {
                    if (App.CurrentDoc.OptionsModel.UseFromRoom)
                        spatialElementOut = familyInstance.get_FromRoom(phase);
                    else
                        spatialElementOut = familyInstance.get_ToRoom(phase);
                }
                else
                {
                    if (containerType == ContainerType.Room)
                        spatialElementOut = familyInstance.get_Room(phase);
                    else if (containerType == ContainerType.Space)
                        spatialElementOut = familyInstance.get_Space(phase);
                }
                // Unlike FindSpatialElementForPhase, the result is not checked against any
                // collected id list; the first phase giving a result ends the search.
                if (spatialElementOut != null)
                    return spatialElementOut;
            }
        }
        Dictionary<int, int> hitCounts = new Dictionary<int, int>();
        List<XYZ> points = element.GetCalculationPoints(placement, wallWidths, locationCache);
        // Target phase ids are resolved in the active document; ids that do not resolve to a Phase
        // become null entries and are skipped in the loop below.
        List<Phase> hostPhases = paramBridge.GetTargetPhaseIds().Select(phaseId => document.GetElement(phaseId) as Phase).ToList<Phase>();
        foreach (XYZ origPoint in points)
        {
            XYZ uvPoint = origPoint;
            // The link transform is applied forward here, mapping the link element's points into
            // host coordinates before host rooms are queried.
            if (!linkSource.Transform.IsIdentity)
                uvPoint = linkSource.Transform.OfPoint(origPoint);
            SpatialElement spatialElementAtPoint = null;
            foreach (Phase phase in hostPhases)
            {
                if (phase != null && phase.IsValidObject)
                {
                    if (containerType == ContainerType.Room)
                        spatialElementAtPoint = document.GetRoomAtPoint(uvPoint, phase);
                    else if (containerType == ContainerType.Space)
                        spatialElementAtPoint = document.GetSpaceAtPoint(uvPoint, phase);
                    // The first target phase that yields a room or space settles this point, so
                    // earlier phases in the list take precedence.
                    if (spatialElementAtPoint != null)
                        break;
                }
            }
            if (spatialElementAtPoint != null)
            {
                int key = ElementIdConverter.ToInt(spatialElementAtPoint.Id);
                if (hitCounts.ContainsKey(key))
                    hitCounts[key] = hitCounts[key] + 1;
                else
                    hitCounts[key] = 1;
            }
        }
        // The same most-votes selection as FindSpatialElementForPhase, resolved in the active
        // document.
        if (hitCounts.Count > 0)
        {
            List<KeyValuePair<int, int>> sortedCounts = hitCounts.ToList<KeyValuePair<int, int>>();
            sortedCounts.Sort((first, second) => first.Value.CompareTo(second.Value));
            spatialElementOut = document.GetElement(new ElementId((long) sortedCounts.Last<KeyValuePair<int, int>>().Key)) as SpatialElement;
        }
        return spatialElementOut;
    }

    /// <summary>
    /// Resolves the door and window category ids once from the active document; zero is the unset
    /// marker.
    /// </summary>
    private static void EnsureOpeningCategoryIds()
    {
        if (doorCategoryId == 0)
        {
            Category category = App.Context.ActiveDocument.Settings.Categories.get_Item(BuiltInCategory.OST_Doors);
            doorCategoryId = ElementIdConverter.ToInt(category.Id);
        }
        if (windowCategoryId == 0)
        {
            Category category = App.Context.ActiveDocument.Settings.Categories.get_Item(BuiltInCategory.OST_Windows);
            windowCategoryId = ElementIdConverter.ToInt(category.Id);
        }
    }

    /// <summary>
    /// Returns the first 3D ViewFamilyType in collector order, or null when the document has none.
    /// </summary>
    public static ElementId FindViewFamilyTypeId(this Document document)
    {
        foreach (ViewFamilyType viewFamilyType in new FilteredElementCollector(document).OfClass(typeof(ViewFamilyType)))
        {
            if (viewFamilyType.ViewFamily == ViewFamily.ThreeDimensional)
                return viewFamilyType.Id;
        }
        return null;
    }

    /// <summary>
    /// Groups the given host element ids by the room or space found for the selected target phase.
    /// Elements with no match go to the second list, and missing or invalid elements are skipped.
    /// If the user cancels through the progress monitor, both results are null. Wall widths, the
    /// centre cache and point placement are built once and shared by all elements in the batch.
    /// </summary>
    public static ValueTuple<Dictionary<SpatialElement, List<Element>>, List<Element>> SplitElementsByRoom(this BaseParameterBridge bridge, List<ElementId> elementIds, List<LinkTransformContext> linkSources, bool useCheckedFamInstPhase)
    {
        Document document = App.Context.ActiveDocument;
        // The phase is matched by name; FindPhaseByName returns null when no phase has that name.
        Phase phase = document.FindPhaseByName(bridge.SelectedTargetPhase.Name);
        Dictionary<ElementId, double> wallWidths = document.GetWallWidthsByInsert();
        Dictionary<int, XYZ> locationCache = new Dictionary<int, XYZ>();
        PointPlacement placement = App.CurrentDoc.OptionsModel.CreateOptionSettings();
        ProgressMonitor progressMonitor = AddinContext.GetProgressMonitor();
        List<Element> unplacedElements = new List<Element>();
        // ElementEqualityComparer decides when two spatial elements share a group, so equality
        // comes from that comparer rather than from object reference.
        Dictionary<SpatialElement, List<Element>> elementsBySpatialElement = new Dictionary<SpatialElement, List<Element>>(new ElementEqualityComparer());
        foreach (ElementId elementId in elementIds)
        {
            if (progressMonitor.UpdateStatus(UiText.LocatingElement() + elementId) == ExecutionResult.Cancelled)
                return new ValueTuple<Dictionary<SpatialElement, List<Element>>, List<Element>>(null, null);
            Element element = document.GetElement(elementId);
            if (element != null && element.IsValidObject)
            {
                SpatialElement spatialElementOut = element.FindSpatialElementForPhase(phase, placement, useCheckedFamInstPhase, linkSources, wallWidths, locationCache);
                if (spatialElementOut == null)
                {
                    unplacedElements.Add(element);
                }
                else
                {
                    if (elementsBySpatialElement.TryGetValue(spatialElementOut, out List<Element> elements))
                        elements.Add(element);
                    else
                        elementsBySpatialElement[spatialElementOut] = new List<Element>()
                        {
                            element
                        };
                }
            }
        }
        return new ValueTuple<Dictionary<SpatialElement, List<Element>>, List<Element>>(elementsBySpatialElement, unplacedElements);
    }

    /// <summary>
    /// Groups the collected ids of one link source by the active-document room or space each falls
    /// in, and returns null if cancelled. Elements without a match are dropped rather than listed.
    /// The family-instance property shortcut is allowed only when the selected link is the host
    /// itself.
    /// </summary>
    public static Dictionary<SpatialElement, List<Element>> SplitLinkElementsByRoom(
     this BaseLinkBridge linkBridge,
     ContainerParameterBridge paramBridge,
     LinkTransformContext linkSource)
    {
        Document linkDocument = linkSource.Document;
        List<ElementId> elementIds = linkSource.ElementIds;
        PointPlacement placement = App.CurrentDoc.OptionsModel.CreateOptionSettings();
        Dictionary<ElementId, double> wallWidths = linkDocument.GetWallWidthsByInsert();
        Dictionary<int, XYZ> locationCache = new Dictionary<int, XYZ>();
        ProgressMonitor progressMonitor = AddinContext.GetProgressMonitor();
        bool useCheckedFamInstPhase = linkBridge.SelectedLink.IdInt == App.HostLinkId;
        // Link phase ids are resolved in the link document and passed on as the shortcut's phase
        // list.
        List<Phase> linkPhases = linkBridge.GetLinkPhaseIds().Select(phaseId => linkDocument.GetElement(phaseId) as Phase).ToList<Phase>();
        Dictionary<SpatialElement, List<Element>> elementsBySpatialElement = new Dictionary<SpatialElement, List<Element>>(new ElementEqualityComparer());
        foreach (ElementId elementId in elementIds)
        {
            if (progressMonitor.UpdateStatus(UiText.LocatingElement() + elementId) == ExecutionResult.Cancelled)
                return null;
            Element element = linkDocument.GetElement(elementId);
            if (element != null)
            {
                SpatialElement spatialElementOut = element.FindSpatialElementInContainer(paramBridge, linkPhases, useCheckedFamInstPhase, placement, linkSource, wallWidths, locationCache);
                if (spatialElementOut == null)
                    continue;
                if (elementsBySpatialElement.TryGetValue(spatialElementOut, out List<Element> elements))
                    elements.Add(element);
                else
                    elementsBySpatialElement[spatialElementOut] = new List<Element>()
                    {
                        element
                    };
            }
        }
        return elementsBySpatialElement;
    }

    /// <summary>
    /// Returns the ids to process for a parameter bridge. With no category it returns an empty
    /// list. When the selection pseudo-category or the UseSelection option applies, it returns the
    /// current selection unfiltered. Otherwise it collects non-type elements of the chosen category
    /// (or all categories) in the active document and applies phase rules and the optional
    /// parameter filter.
    /// </summary>
    public static List<ElementId> CollectElementIds(this BaseParameterBridge bridge)
    {
        Document document = App.Context.ActiveDocument;
        List<ElementId> selectedIds = App.Context.UiDocument.Selection.GetElementIds().ToList<ElementId>();
        CatItem catItem = bridge.GetSelectedCategory();
        if (catItem == null)
            return new List<ElementId>();
        string name = catItem.Name;
        if (name == App.CurrentSelectionName || App.CurrentDoc.OptionsModel.UseSelection)
            return selectedIds;
        ElementFilter elementFilter = null;
        if (bridge.UseFilters)
        {
            FilterItem selectedFilter = bridge.SelectedFilter;
            // A placeholder filter item means "no filter"; only a ParameterFilterElement supplies
            // an ElementFilter, and any other element leaves filtering off.
            if (selectedFilter != null && !selectedFilter.IsPlaceholder)
            {
                Element element = document.GetElement(new ElementId((long)selectedFilter.Id));
                ParameterFilterElement filterElement;
                if (element != null && (filterElement = element as ParameterFilterElement) != null)
                    elementFilter = filterElement.GetElementFilter();
            }
        }
        ElementId phaseId = new ElementId((long)bridge.SelectedTargetPhase.IdInt);
        List<ElementId> elementIdList = new List<ElementId>();
        FilteredElementCollector elementCollector = new FilteredElementCollector(document).WhereElementIsNotElementType();
        if (name != App.AllCategoriesName)
            elementCollector.OfCategoryId(new ElementId((long)catItem.IdInt));
        // Rooms, areas and spaces are kept when their ROOM_PHASE_ID is one of the target phase
        // ids; elements without that parameter are skipped.
        if (spatialCategoryIds.Contains(catItem.IdInt))
        {
            List<ElementId> phaseIds = bridge.GetTargetPhaseIds();
            foreach (Element element in elementCollector)
            {
                Parameter phaseParameter = element.get_Parameter(BuiltInParameter.ROOM_PHASE_ID);
                if (phaseParameter == null)
                    continue;
                if (!phaseIds.Contains(phaseParameter.AsElementId()))
                    continue;
                if (elementFilter != null && !elementFilter.PassesFilter(element))
                    continue;
                elementIdList.Add(element.Id);
            }
        }
        else
        {
            // Other elements must be New in the selected phase, or also Existing when previous
            // phases are included.
            List<ElementOnPhaseStatus> onPhaseStatusList = new List<ElementOnPhaseStatus> { ElementOnPhaseStatus.New };
            if (bridge.IncludePreviousPhases)
                onPhaseStatusList.Add(ElementOnPhaseStatus.Existing);
            ElementId assemblyCategoryId = new ElementId(BuiltInCategory.OST_Assemblies);
            ElementPhaseStatusFilter phaseStatusFilter = new ElementPhaseStatusFilter(phaseId, onPhaseStatusList);
            foreach (Element element in elementCollector)
            {
                bool isEligible;
                // Assemblies are always eligible; other elements need a bindable category, and
                // uncategorised elements are dropped.
                if (element.Category?.Id == assemblyCategoryId)
                    isEligible = true;
                else
                    isEligible = element.Category != null && CategoryExtensions.IsBindableCategory(element.Category);
                if (!isEligible)
                    continue;
                // A created phase id of −1, the value of InvalidElementId, means the element has
                // no phase, so it bypasses the phase status filter.
                if (ElementIdConverter.ToInt(element.CreatedPhaseId) == -1 || phaseStatusFilter.PassesFilter(element))
                {
                    if (elementFilter == null || elementFilter.PassesFilter(element))
                        elementIdList.Add(element.Id);
                }
            }
        }
        return elementIdList;
    }

    /// <summary>
    /// Same selection rules as CollectElementIds, applied to an element link bridge over the given
    /// document using the bridge's SelectedPhase and link phase ids. It returns an empty list for a
    /// null document or no selected category, and there is no current-selection shortcut.
    /// </summary>
    public static List<ElementId> CollectElementLinkIds(
     this ElementLinkBridge bridge,
     Document linkDoc)
    {
        if (linkDoc == null)
            return new List<ElementId>();
        CatItem selectedCat = bridge.SelectedCat;
        if (selectedCat == null)
            return new List<ElementId>();
        string name = selectedCat.Name;
        ElementFilter elementFilter = null;
        if (bridge.UseFilters)
        {
            FilterItem selectedFilter = bridge.SelectedFilter;
            if (selectedFilter != null && !selectedFilter.IsPlaceholder)
            {
                // The filter element is looked up in the link document itself, so the filter id
                // must belong to that document.
                Element element = linkDoc.GetElement(new ElementId((long)selectedFilter.Id));
                ParameterFilterElement filterElement;
                if (element != null && (filterElement = element as ParameterFilterElement) != null)
                    elementFilter = filterElement.GetElementFilter();
            }
        }
        ElementId phaseId = new ElementId((long)bridge.SelectedPhase.IdInt);
        List<ElementId> elementIdList = new List<ElementId>();
        FilteredElementCollector elementCollector = new FilteredElementCollector(linkDoc).WhereElementIsNotElementType();
        if (name != App.AllCategoriesName)
            elementCollector.OfCategoryId(new ElementId((long)selectedCat.IdInt));
        if (spatialCategoryIds.Contains(selectedCat.IdInt))
        {
            List<ElementId> phaseIds = bridge.GetLinkPhaseIds();
            foreach (Element element in elementCollector)
            {
                Parameter phaseParameter = element.get_Parameter(BuiltInParameter.ROOM_PHASE_ID);
                if (phaseParameter == null)
                    continue;
                if (!phaseIds.Contains(phaseParameter.AsElementId()))
                    continue;
                if (elementFilter != null && !elementFilter.PassesFilter(element))
                    continue;
                elementIdList.Add(element.Id);
            }
        }
        else
        {
            List<ElementOnPhaseStatus> onPhaseStatusList = new List<ElementOnPhaseStatus> { ElementOnPhaseStatus.New };
            if (bridge.IncludePreviousPhases)
                onPhaseStatusList.Add(ElementOnPhaseStatus.Existing);
            ElementId assemblyCategoryId = new ElementId(BuiltInCategory.OST_Assemblies);
            ElementPhaseStatusFilter phaseStatusFilter = new ElementPhaseStatusFilter(phaseId, onPhaseStatusList);
            foreach (Element element in elementCollector)
            {
                bool isEligible;
                if (element.Category?.Id == assemblyCategoryId)
                    isEligible = true;
                else
                    isEligible = element.Category != null && CategoryExtensions.IsBindableCategory(element.Category);
                if (!isEligible)
                    continue;
                if (ElementIdConverter.ToInt(element.CreatedPhaseId) == -1 || phaseStatusFilter.PassesFilter(element))
                {
                    if (elementFilter == null || elementFilter.PassesFilter(element))
                        elementIdList.Add(element.Id);
                }
            }
        }
        return elementIdList;
    }

    /// <summary>
    /// Same selection rules as CollectElementLinkIds, applied to a bounding-element bridge over the
    /// given document.
    /// </summary>
    public static List<ElementId> CollectBoundingElementIds(
     this BoundingElementBridge bridge,
     Document linkDoc)
    {
        if (linkDoc == null)
            return new List<ElementId>();
        CatItem selectedCat = bridge.SelectedCat;
        string name = selectedCat.Name;
        ElementFilter elementFilter = null;
        if (bridge.UseFilters)
        {
            FilterItem selectedFilter = bridge.SelectedFilter;
            if (selectedFilter != null && !selectedFilter.IsPlaceholder)
            {
                Element element = linkDoc.GetElement(new ElementId((long)selectedFilter.Id));
                ParameterFilterElement filterElement;
                if (element != null && (filterElement = element as ParameterFilterElement) != null)
                    elementFilter = filterElement.GetElementFilter();
            }
        }
        ElementId phaseId = new ElementId((long)bridge.SelectedPhase.IdInt);
        List<ElementId> elementIdList = new List<ElementId>();
        FilteredElementCollector elementCollector = new FilteredElementCollector(linkDoc).WhereElementIsNotElementType();
        if (name != App.AllCategoriesName)
            elementCollector.OfCategoryId(new ElementId((long)selectedCat.IdInt));
        if (spatialCategoryIds.Contains(selectedCat.IdInt))
        {
            List<ElementId> phaseIds = bridge.GetLinkPhaseIds();
            foreach (Element element in elementCollector)
            {
                // Spatial elements are kept when their ROOM_PHASE_ID value lies among the link
                // phase ids and they pass the optional filter.
                ElementId roomPhaseId = element.get_Parameter(BuiltInParameter.ROOM_PHASE_ID).AsElementId();
                if (phaseIds.Contains(roomPhaseId))
                {
                    if (elementFilter != null && !elementFilter.PassesFilter(element))
                        continue;
                    elementIdList.Add(element.Id);
                }
            }
        }
        else
        {
            List<ElementOnPhaseStatus> onPhaseStatusList = new List<ElementOnPhaseStatus> { ElementOnPhaseStatus.New };
            if (bridge.IncludePreviousPhases)
                onPhaseStatusList.Add(ElementOnPhaseStatus.Existing);
            ElementId assemblyCategoryId = new ElementId(BuiltInCategory.OST_Assemblies);
            ElementPhaseStatusFilter phaseStatusFilter = new ElementPhaseStatusFilter(phaseId, onPhaseStatusList);
            foreach (Element element in elementCollector)
            {
                bool isEligible;
                if (element.Category?.Id == assemblyCategoryId)
                    isEligible = true;
                else
                    isEligible = element.Category != null && CategoryExtensions.IsBindableCategory(element.Category);
                if (!isEligible)
                    continue;
                if (ElementIdConverter.ToInt(element.CreatedPhaseId) == -1 || phaseStatusFilter.PassesFilter(element))
                {
                    if (elementFilter == null || elementFilter.PassesFilter(element))
                        elementIdList.Add(element.Id);
                }
            }
        }
        return elementIdList;
    }

    /// <summary>
    /// Same selection rules, applied to a room or space link bridge. The category comes from the
    /// selected container type through ContainerTypeExtensions.GetCategoryItem, and a null category
    /// gives an empty list.
    /// </summary>
    public static List<ElementId> CollectLinkBridgeIds(
     this LinkBridgeItem bridge,
     Document linkDoc)
    {
        if (linkDoc == null)
            return new List<ElementId>();
        CatItem catItem = ContainerTypeExtensions.GetCategoryItem(bridge.ContainerTypes[bridge.SelectedContainerTypeIndex]);
        if (catItem == null)
            return new List<ElementId>();
        string name = catItem.Name;
        ElementFilter elementFilter = null;
        if (bridge.UseFilters)
        {
            FilterItem selectedFilter = bridge.SelectedFilter;
            if (selectedFilter != null && !selectedFilter.IsPlaceholder)
            {
                Element element = linkDoc.GetElement(new ElementId((long)selectedFilter.Id));
                ParameterFilterElement filterElement;
                if (element != null && (filterElement = element as ParameterFilterElement) != null)
                    elementFilter = filterElement.GetElementFilter();
            }
        }
        ElementId phaseId = new ElementId((long)bridge.SelectedPhase.IdInt);
        List<ElementId> elementIdList = new List<ElementId>();
        FilteredElementCollector elementCollector = new FilteredElementCollector(linkDoc).WhereElementIsNotElementType();
        if (name != App.AllCategoriesName)
            elementCollector.OfCategoryId(new ElementId((long)catItem.IdInt));
        if (spatialCategoryIds.Contains(catItem.IdInt))
        {
            List<ElementId> phaseIds = bridge.GetLinkPhaseIds();
            foreach (Element element in elementCollector)
            {
                Parameter phaseParameter = element.get_Parameter(BuiltInParameter.ROOM_PHASE_ID);
                if (phaseParameter == null)
                    continue;
                if (!phaseIds.Contains(phaseParameter.AsElementId()))
                    continue;
                if (elementFilter != null && !elementFilter.PassesFilter(element))
                    continue;
                elementIdList.Add(element.Id);
            }
        }
        else
        {
            List<ElementOnPhaseStatus> onPhaseStatusList = new List<ElementOnPhaseStatus> { ElementOnPhaseStatus.New };
            if (bridge.IncludePreviousPhases)
                onPhaseStatusList.Add(ElementOnPhaseStatus.Existing);
            ElementId assemblyCategoryId = new ElementId(BuiltInCategory.OST_Assemblies);
            ElementPhaseStatusFilter phaseStatusFilter = new ElementPhaseStatusFilter(phaseId, onPhaseStatusList);
            foreach (Element element in elementCollector)
            {
                bool isEligible;
                if (element.Category?.Id == assemblyCategoryId)
                    isEligible = true;
                else
                    isEligible = element.Category != null && CategoryExtensions.IsBindableCategory(element.Category);
                if (!isEligible)
                    continue;
                if (ElementIdConverter.ToInt(element.CreatedPhaseId) == -1 || phaseStatusFilter.PassesFilter(element))
                {
                    if (elementFilter == null || elementFilter.PassesFilter(element))
                        elementIdList.Add(element.Id);
                }
            }
        }
        return elementIdList;
    }

    /// <summary>
    /// Returns points describing an element's geometry under default Options. Each solid with
    /// positive volume contributes two transformed corners of its bounding box, and each mesh
    /// contributes all its vertices. It returns an empty list when the element has no geometry.
    /// </summary>
    public static List<XYZ> GetSolidOrMeshVertices(this Element element)
    {
        List<Solid> solidList = new List<Solid>();
        List<Mesh> meshList = new List<Mesh>();
        GeometryElement geometryElement = element.get_Geometry(new Options());
        if (geometryElement == null)
            return new List<XYZ>();
        foreach (GeometryObject geometryObject in geometryElement)
        {
            Solid solid;
            if ((solid = geometryObject as Solid) != null && solid.GetSafeVolume() > 0.0)
            {
                solidList.Add(solid);
            }
            else
            {
                Mesh mesh;
                if ((mesh = geometryObject as Mesh) != null)
                {
                    meshList.Add(mesh);
                }
                else
                {
                    GeometryInstance instance;
                    // Geometry instances are handed to BridgeExtensions.CollectSolids together
                    // with both lists.
                    if ((instance = geometryObject as GeometryInstance) != null)
                        BridgeExtensions.CollectSolids(instance, solidList, meshList);
                }
            }
        }
        List<XYZ> list1 = new List<XYZ>();
        foreach (Solid solid in solidList)
        {
            // Volume is checked again because solids added through CollectSolids have not passed
            // the positive-volume test above.
            if (solid.GetSafeVolume() == 0.0)
                continue;
            BoundingBoxXYZ boundingBox = solid.GetBoundingBox();
            if (boundingBox == null)
                continue;
            // each solid's box in its own transform
            list1.Add(boundingBox.Transform.OfPoint(boundingBox.Min));
            list1.Add(boundingBox.Transform.OfPoint(boundingBox.Max));
        }
        foreach (Mesh mesh in meshList)
            list1.AddRange(mesh.Vertices);
        return list1;
    }

    /// <summary>
    /// Builds the point placement used by GetCalculationPoints. Tolerance and GuessPoints come from
    /// App.CurrentDoc.OptionsModel, while the nudge flags come from the options object passed in.
    /// GuessTolerance is read as millimetres; if it fails to parse, the tolerance stays 0 and so
    /// does the offset.
    /// </summary>
    public static PointPlacement CreateOptionSettings(this OptionViewModel options)
    {
        bool guessPoints = App.CurrentDoc.OptionsModel.UseGuessPoints;
        double tolerance;
        double.TryParse(App.CurrentDoc.OptionsModel.GuessTolerance, out tolerance);
        // The offset is always vertical: the tolerance converted from millimetres to feet along Z,
        // and every nudge above or below a probe point uses it.
        XYZ offset = new XYZ(0.0, 0.0, AppServices.AssemblyHelper.MillimetersToFeet(tolerance));
        return new PointPlacement()
        {
            Tolerance = tolerance,
            Offset = offset,
            GuessPoints = guessPoints,
            NudgeUp = options.NudgeUp,
            NudgeDown = options.NudgeDown,
            NudgeFront = options.NudgeFront,
            NudgeBack = options.NudgeBack,
            NudgeLeft = options.NudgeLeft,
            NudgeRight = options.NudgeRight,
            UsePointOnLevel = options.UsePointOnLevel
        };
    }

    /// <summary>
    /// Reports whether a parameter holds a usable value. None storage and unknown storage types
    /// give false, and numbers defer to HasValue. Strings must be non-null and non-empty, and
    /// element ids must differ from InvalidElementId.
    /// </summary>
    public static bool HasStorageValue(this Parameter parameter)
    {
        switch (parameter.StorageType)
        {
            case StorageType.None:
                return false;
            case StorageType.Integer:
            case StorageType.Double:
                return parameter.HasValue;
            case StorageType.String:
                string str = parameter.AsString();
                return str != null && str.Length > 0;
            case StorageType.ElementId:
                ElementId elementId = parameter.AsElementId();
                return elementId != ElementId.InvalidElementId;
            default:
                return false;
        }
    }

    /// <summary>
    /// Distance used to step off a host to either side. A null or non-wall host gets 50 mm. A basic
    /// or stacked wall gets 1.5 × its width. A curtain wall gets the largest mullion plan
    /// dimension, raised to at least 1.5 × the width of the wall it is inserted in when wallWidths
    /// has that wall. Example: widest mullion 0.4 and hosting wall width 0.5 give 0.75.
    /// </summary>
    public static double GetWallSearchRadius(this Element host, Dictionary<ElementId, double> wallWidths)
    {
        Document document = host?.Document;
        double offsetFromWall = AppServices.AssemblyHelper.MillimetersToFeet(50.0);
        if (host?.GetType() == typeof(Wall))
        {
            Wall wall = host as Wall;
            if (wall.WallType.Kind != WallKind.Curtain)
            {
                offsetFromWall = wall.Width * 1.5;
            }
            else
            {
                foreach (ElementId mullionId in wall.CurtainGrid.GetMullionIds())
                {
                    Element element = document.GetElement(mullionId);
                    List<double> dimensions = element != null ? element.GetBoundingDimensions() : null;
                    // The first entry from GetBoundingDimensions is the larger plan extent, so
                    // each mullion is measured by its longer horizontal side.
                    if (dimensions != null && dimensions[0] > offsetFromWall)
                        offsetFromWall = dimensions[0];
                }
                double hostWallWidth;
                if (wallWidths.TryGetValue(wall.Id, out hostWallWidth) && offsetFromWall < hostWallWidth * 1.5)
                    offsetFromWall = hostWallWidth * 1.5;
            }
        }
        return offsetFromWall;
    }

    /// <summary>
    /// Finds a level for an element. It tries LevelId first, then an MEP curve's ReferenceLevel,
    /// then a fixed list of built-in parameters in order; the first valid element id found wins,
    /// and null means none applied.
    /// </summary>
    public static ElementId GetElementLevelId(this Element element)
    {
        ElementId levelId = element.LevelId;
        if (levelId.IsValidId())
            return levelId;
        MEPCurve mepCurve = element as MEPCurve;
        if (mepCurve != null)
        {
            levelId = mepCurve.ReferenceLevel?.Id;
            if (levelId.IsValidId())
                return levelId;
        }
        foreach (BuiltInParameter builtInParameter in new List<BuiltInParameter>()
        {
            (BuiltInParameter)(-1002062),
            (BuiltInParameter)(-1001365),
            (BuiltInParameter)(-1002063),
            (BuiltInParameter)(-1140916),
            (BuiltInParameter)(-1140709),
            (BuiltInParameter)(-1114817),
            (BuiltInParameter)(-1012801),
            (BuiltInParameter)(-1007200),
            (BuiltInParameter)(-1008620),
            (BuiltInParameter)(-1001952),
            (BuiltInParameter)(-1001715),
            (BuiltInParameter)(-1001708),
            (BuiltInParameter)(-1001383),
            (BuiltInParameter)(-1001352),
            (BuiltInParameter)(-1001350)
        })
        {
            // Only parameters stored as element ids are read; others in the list are passed over.
            Parameter parameter = element.get_Parameter(builtInParameter);
            if (parameter != null && parameter.StorageType == StorageType.ElementId)
            {
                levelId = parameter.AsElementId();
                if (levelId.IsValidId())
                    return levelId;
            }
        }
        return null;
    }

    /// <summary>
    /// Treats both null and InvalidElementId as invalid.
    /// </summary>
    private static bool IsValidId(this ElementId elementId) => elementId != null && elementId != ElementId.InvalidElementId;

    /// <summary>
    /// Returns the first open document whose Title contains the given text, in the application's
    /// document order, or null for a null title or no match. Example: "Tower" matches both
    /// "Tower-A" and "OldTower".
    /// </summary>
    public static Document FindDocumentByTitle(this string title)
    {
        if (title == null)
            return null;
        foreach (Document document in App.Context.Application.Documents)
        {
            if (document.Title.Contains(title))
                return document;
        }
        return null;
    }

    /// <summary>
    /// Turns each link bridge into a LinkTransformContext. The host uses the identity transform,
    /// and a link uses its instance's total transform. Bridges whose link instance or link document
    /// is unavailable are skipped, as are those whose selected phase name is missing from that
    /// document. Element ids come from the Collect* method matching the bridge type, and any other
    /// bridge type gets an empty list.
    /// </summary>
    public static List<LinkTransformContext> BuildLinkSources(
  this Document hostDocument,
  List<BaseLinkBridge> linkBridges)
    {
        List<LinkTransformContext> linkSourceList = new List<LinkTransformContext>();
        foreach (BaseLinkBridge linkBridge in linkBridges)
        {
            Document document = hostDocument;
            Transform transform = Transform.Identity;
            bool isHostDocument = linkBridge.SelectedLink.IdInt == App.HostLinkId;
            if (!isHostDocument)
            {
                RevitLinkInstance revitLinkInstance = hostDocument.GetElement(new ElementId((long) linkBridge.SelectedLink.IdInt)) as RevitLinkInstance;
                if (revitLinkInstance == null)
                    continue;
                document = revitLinkInstance.GetLinkDocument();
                if (document == null)
                    continue;
                transform = revitLinkInstance.GetTotalTransform();
            }
            string phaseName = linkBridge.SelectedPhase.Name;
            List<Phase> phaseList = new List<Phase>();
            // Phases are walked in document order: earlier phases are added only with
            // IncludePreviousPhases, and the walk stops after adding the named phase. Example:
            // phases A, B, C with B selected give [A, B], or just [B].
            foreach (Phase phase in document.Phases)
            {
                if (phase.Name != phaseName)
                {
                    if (linkBridge.IncludePreviousPhases)
                        phaseList.Add(phase);
                }
                else
                {
                    phaseList.Add(phase);
                    break;
                }
            }
            // If the selected name is not found, the walk above may have collected every earlier
            // phase, but this check drops the whole source.
            Phase checkPhase = document.FindPhaseByName(phaseName);
            if (checkPhase != null)
            {
                LinkTransformContext linkSource = new LinkTransformContext()
                {
                    Document = document,
                    IsHostDocument = isHostDocument,
                    Phases = phaseList,
                    Transform = transform,
                    LinkId = new ElementId((long)linkBridge.SelectedLink.IdInt)
                };
                // ContainerType is set only for LinkBridgeItem, so other sources keep the default
                // value when FindSpatialElementForPhase reads it.
                if (linkBridge is LinkBridgeItem linkBridgeItem)
                    linkSource.ContainerType = linkBridgeItem.ContainerTypes[linkBridgeItem.SelectedContainerTypeIndex];
                List<ElementId> elementIds = new List<ElementId>();
                switch (linkBridge)
                {
                    case LinkBridgeItem item:
                        elementIds = item.CollectLinkBridgeIds(document);
                        break;
                    case ElementLinkBridge item:
                        elementIds = item.CollectElementLinkIds(document);
                        break;
                    case BoundingElementBridge item:
                        elementIds = item.CollectBoundingElementIds(document);
                        // Bounding bridges also record their selected category on the context.
                        linkSource.BoundingCategoryId = new ElementId((long)item.SelectedCat.IdInt);
                        break;
                }
                linkSource.ElementIds = elementIds;
                linkSourceList.Add(linkSource);
            }
        }
        return linkSourceList;
    }

    /// <summary>
    /// Lists loaded Revit links with their phases, then inserts the host document at index 0 under
    /// App.HostLinkId with IsActiveDoc set. Instances whose link type is not loaded are left out.
    /// </summary>
    public static List<LinkItem> GetLinkItems(this Document document)
    {
        List<LinkItem> linkItems = new List<LinkItem>();
        foreach (RevitLinkInstance revitLinkInstance in new FilteredElementCollector(document)
        .OfClass(typeof (RevitLinkInstance)))
        {
            if (RevitLinkType.IsLoaded(document, revitLinkInstance.GetTypeId()))
            {
                List<PhaseItem> phases = new List<PhaseItem>();
                foreach (Phase phase in revitLinkInstance.GetLinkDocument().Phases)
                    phases.Add(new PhaseItem()
                    {
                        IdInt = ElementIdConverter.ToInt(phase.Id),
                        Name = phase.Name
                    });
                linkItems.Add(new LinkItem()
                {
                    Name = AppServices.AssemblyHelper.GetLinkName(revitLinkInstance),
                    IdInt = ElementIdConverter.ToInt(revitLinkInstance.Id),
                    Phases = new ObservableCollection<PhaseItem>(phases)
                });
            }
        }
        List<PhaseItem> hostPhases = new List<PhaseItem>();
        foreach (Phase phase in document.Phases)
            hostPhases.Add(new PhaseItem()
            {
                IdInt = ElementIdConverter.ToInt(phase.Id),
                Name = phase.Name
            });
        linkItems.Insert(0, new LinkItem()
        {
            Name = document.Title,
            IsActiveDoc = true,
            IdInt = App.HostLinkId,
            Phases = new ObservableCollection<PhaseItem>(hostPhases)
        });
        return linkItems;
    }

    /// <summary>
    /// Returns a LocationPoint's point, the midpoint of a bound LocationCurve, or null for unbound
    /// curves and any other location.
    /// </summary>
    public static XYZ GetElementAnchorPoint(this Element element)
    {
        XYZ xyz;
        switch (element.Location)
        {
            case LocationPoint locationPoint:
                xyz = locationPoint.Point;
                break;
            case LocationCurve locationCurve:
                Curve curve = locationCurve.Curve;
                xyz = !curve.IsBound ? null : curve.Evaluate(0.5, true);
                break;
            default:
                xyz = null;
                break;
        }
        return xyz;
    }

    /// <summary>
    /// Lists the parameters of the first room (or, for any other container type, the first MEP
    /// space) in the active document whose storage type is in App.AllowedStorageTypes. When no such
    /// element exists, it returns a single placeholder item instead. Read-only parameters are not
    /// excluded here.
    /// </summary>
    public static List<TargetParamItem> GetTargetParamItems(this ContainerType containerType)
    {
        Document document = App.Context.ActiveDocument;
        BuiltInCategory builtInCategory = containerType == ContainerType.Room ? BuiltInCategory.OST_Rooms : BuiltInCategory.OST_MEPSpaces;
        ElementCategoryFilter elementCategoryFilter = new ElementCategoryFilter(builtInCategory);
        Element element = new FilteredElementCollector(document)
            .WherePasses(elementCategoryFilter)
            .FirstOrDefault<Element>();
        if (element == null)
            return new List<TargetParamItem>()
            {
                new TargetParamItem()
                {
                    IsPlaceholder = true,
                    Name = UiText.NoContainersPlaceholder()
                }
            };
        List<TargetParamItem> paramItems = new List<TargetParamItem>();
        foreach (Parameter parameter in element.Parameters)
        {
            StorageType storageType = parameter.StorageType;
            if (App.AllowedStorageTypes.Contains(storageType))
                paramItems.Add(new TargetParamItem()
                {
                    Type = (int)storageType,
                    Name = parameter.Definition.Name,
                    IsDouble = storageType == StorageType.Double
                });
        }
        return paramItems;
    }

    /// <summary>
    /// Lists writable parameters with allowed storage types for the chosen category. The sample
    /// elements are the current selection for the selection pseudo-item. For a single category, one
    /// element per type id is used. For all categories, one element per type within each category
    /// visible in the UI is used. Duplicate names across sampled elements are kept, and a null item
    /// gives null.
    /// </summary>
    public static List<TargetParamItem> GetCategoryParamItems(this CatItem catItem)
    {
        if (catItem == null)
            return null;
        int idInt = catItem.IdInt;
        Document document = App.Context.ActiveDocument;
        List<Element> elements;
        if (catItem.Name == App.CurrentSelectionName)
        {
            elements = App.Context.UiDocument.Selection.GetElementIds().Select<ElementId, Element>(elementId => document.GetElement(elementId)).ToList<Element>();
        }
        else
        {
            FilteredElementCollector elementCollector = new FilteredElementCollector(App.Context.ActiveDocument).WhereElementIsNotElementType();
            if (catItem.Name != App.AllCategoriesName)
            {
                elements = elementCollector.OfCategoryId(new ElementId((long)idInt))
                    .GroupBy<Element, ElementId>(element => element.GetTypeId())
                    .Where<IGrouping<ElementId, Element>>(group => group.Key != null)
                    .Select<IGrouping<ElementId, Element>, Element>(group => group.FirstOrDefault<Element>())
                    .ToList<Element>();
            }
            else
            {
                elements = elementCollector.ToElements()
                    .Where<Element>(element => element.Category != null && element.Category.IsVisibleInUI)
                    .GroupBy<Element, int>(element => ElementIdConverter.ToInt(element.Category.Id))
                    .SelectMany<IGrouping<int, Element>, IGrouping<ElementId, Element>>(categoryGroup => categoryGroup.GroupBy<Element, ElementId>(element => element.GetTypeId()))
                    .Where<IGrouping<ElementId, Element>>(group => group.Key != null)
                    .Select<IGrouping<ElementId, Element>, Element>(group => group.FirstOrDefault<Element>())
                    .ToList<Element>();
            }
        }
        List<TargetParamItem> targetParamItemList = new List<TargetParamItem>();
        foreach (Element element in elements)
        {
            if (element != null)
            {
                foreach (Parameter parameter in element.Parameters)
                {
                    bool isWritable = false;
                    // Reading IsReadOnly or StorageType may throw for some parameters; such
                    // parameters are treated as not writable and skipped.
                    try
                    {
                        isWritable = !parameter.IsReadOnly && App.AllowedStorageTypes.Contains(parameter.StorageType);
                    }
                    catch (Exception)
                    {
                    }
                    if (isWritable)
                    {
                        StorageType storageType = parameter.StorageType;
                        TargetParamItem targetParamItem = new TargetParamItem()
                        {
                            Type = (int) storageType,
                            Name = parameter.Definition.Name,
                            IsDouble = storageType == StorageType.Double
                        };
                        targetParamItemList.Add(targetParamItem);
                    }
                }
            }
        }
        return targetParamItemList;
    }

    /// <summary>
    /// Collects allowed-storage parameters from the first room or space in each bridge's document,
    /// using the host or a loaded link by the selected link id. Bridges without a selected link or
    /// document, or with no spatial element, add nothing. Parameters repeated across bridges appear
    /// once per bridge.
    /// </summary>
    public static List<SourceParamItem> GetLinkSourceParams(this List<LinkBridgeItem> linkBridges)
    {
        List<SpatialElement> spatialElementList = new List<SpatialElement>();
        List<SourceParamItem> sourceParamItemList = new List<SourceParamItem>();
        foreach (LinkBridgeItem linkBridgeItem in linkBridges)
        {
            if (linkBridgeItem.SelectedLink != null)
            {
                ElementId elementId = new ElementId((long)linkBridgeItem.SelectedLink.IdInt);
                Document document = App.Context.ActiveDocument;
                if (ElementIdConverter.ToInt(elementId) != App.HostLinkId)
                {
                    if (App.Context.ActiveDocument.GetElement(elementId) is RevitLinkInstance revitLinkInstance)
                        document = revitLinkInstance.GetLinkDocument();
                    else
                        continue;
                }
                if (document == null)
                    continue;
                ContainerType containerType = linkBridgeItem.ContainerTypes[linkBridgeItem.SelectedContainerTypeIndex];
                BuiltInCategory builtInCategory = containerType == ContainerType.Room ? BuiltInCategory.OST_Rooms : BuiltInCategory.OST_MEPSpaces;
                ElementCategoryFilter elementCategoryFilter = new ElementCategoryFilter(builtInCategory);
                Element element = new FilteredElementCollector(document).WherePasses(elementCategoryFilter).FirstOrDefault<Element>();
                if (element != null)
                    spatialElementList.Add(element as SpatialElement);
            }
        }
        foreach (SpatialElement spatialElement in spatialElementList)
        {
            foreach (Parameter parameter in spatialElement.Parameters)
            {
                StorageType storageType = parameter.StorageType;
                if (App.AllowedStorageTypes.Contains(storageType))
                    sourceParamItemList.Add(new SourceParamItem()
                    {
                        Type = (int)storageType,
                        Name = parameter.Definition.Name,
                        IsDouble = storageType == StorageType.Double
                    });
            }
        }
        return sourceParamItemList;
    }

    /// <summary>
    /// Collects allowed-storage parameters from the first non-type element of each bridge's
    /// selected category and from that element's type, in the host or linked document. Parameters
    /// without a definition name are skipped, and duplicates are kept.
    /// </summary>
    public static List<SourceParamItem> GetElementLinkSourceParams(this List<ElementLinkBridge> linkBridges)
    {
        List<Element> elements = new List<Element>();
        List<SourceParamItem> sourceParamItemList = new List<SourceParamItem>();
        foreach (ElementLinkBridge elementLinkBridge in linkBridges)
        {
            LinkItem selectedLink = elementLinkBridge.SelectedLink;
            if (selectedLink != null)
            {
                Document document = null;
                if (selectedLink.IdInt == App.HostLinkId)
                    document = App.Context.ActiveDocument;
                else
                {
                    Element linkElement = App.Context.ActiveDocument.GetElement(new ElementId((long)selectedLink.IdInt));
                    if (linkElement == null)
                        continue;
                    if (linkElement is RevitLinkInstance revitLinkInstance)
                        document = revitLinkInstance.GetLinkDocument();
                }
                if (document == null)
                    continue;
                CatItem selectedCat = elementLinkBridge.SelectedCat;
                if (selectedCat == null)
                    continue;
                // The stored category id is cast straight to BuiltInCategory, so it must be a
                // built-in category id for the filter to match.
                BuiltInCategory builtInCategory = (BuiltInCategory)selectedCat.IdInt;
                ElementCategoryFilter elementCategoryFilter = new ElementCategoryFilter(builtInCategory);
                Element element = new FilteredElementCollector(document).WherePasses(elementCategoryFilter).WhereElementIsNotElementType().FirstOrDefault<Element>();
                if (element != null)
                {
                    elements.Add(element);
                    Element elementType = document.GetElement(element.GetTypeId());
                    if (elementType != null)
                        elements.Add(elementType);
                }
            }
        }
        foreach (Element element in elements)
        {
            foreach (Parameter parameter in element.Parameters)
            {
                StorageType storageType = parameter.StorageType;
                if (App.AllowedStorageTypes.Contains(storageType))
                {
                    string name = parameter.Definition?.Name;
                    if (name != null)
                        sourceParamItemList.Add(new SourceParamItem()
                        {
                            Name = name,
                            Type = (int)storageType,
                            IsDouble = storageType == StorageType.Double
                        });
                }
            }
        }
        return sourceParamItemList;
    }

    /// <summary>
    /// Exact, case-sensitive name match over the document's phases; the first match is returned, or
    /// null.
    /// </summary>
    public static Phase FindPhaseByName(this Document document, string phaseName)
    {
        Phase phase = null;
        foreach (Phase candidate in document.Phases)
        {
            if (candidate.Name == phaseName)
            {
                phase = candidate;
                break;
            }
        }
        return phase;
    }

    /// <summary>
    /// Builds an edit-row view model from a parameter bridge, sharing its filter and
    /// source-parameter collections. The stored selections are re-found in those collections by
    /// Name, giving null when no name matches.
    /// </summary>
    public static EditRowViewModel CreateEditRow(
     this ParameterBridgeItem bridge)
    {
        EditRowViewModel editRow = new EditRowViewModel()
        {
            UseFilters = bridge.UseFilters,
            Filters = bridge.Filters,
            RecordElementCount = bridge.RecordElementCount,
            SourceParams = bridge.SourceParams
        };
        editRow.ElemCountVisibility = System.Windows.Visibility.Visible;
        editRow.SelectedFilter = editRow.Filters.FirstOrDefault<FilterItem>(filter => filter.Name == bridge.SelectedFilter?.Name);
        editRow.SelectedElemCountParam = editRow.SourceParams.FirstOrDefault<SourceParamItem>(param => param.Name == bridge.SelectedElemCountParam?.Name);
        return editRow;
    }

    /// <summary>
    /// Same pattern for container bridges: carries CombineVals, shows the combine-values control,
    /// and re-selects the filter by name.
    /// </summary>
    public static EditRowViewModel CreateContainerEditRow(
     this ContainerParameterBridge bridge)
    {
        EditRowViewModel editRow = new EditRowViewModel()
        {
            UseFilters = bridge.UseFilters,
            Filters = bridge.Filters,
            SourceParams = bridge.SourceParams,
            CombineElementValues = bridge.CombineVals
        };
        editRow.CombineValuesVisibility = System.Windows.Visibility.Visible;
        editRow.SelectedFilter = editRow.Filters.FirstOrDefault<FilterItem>(filter => filter.Name == bridge.SelectedFilter?.Name);
        return editRow;
    }

    /// <summary>
    /// Expanding container rows carry only the filter list, its switch and the filter selected by
    /// name.
    /// </summary>
    public static EditRowViewModel CreateExpandingEditRow(
     this ExpandingContainerBridge bridge)
    {
        EditRowViewModel editRow = new EditRowViewModel()
        {
            Filters = bridge.Filters,
            UseFilters = bridge.UseFilters
        };
        editRow.SelectedFilter = editRow.Filters.FirstOrDefault<FilterItem>(filter => filter.Name == bridge.SelectedFilter?.Name);
        return editRow;
    }

    /// <summary>
    /// Element link rows carry only the filter list, its switch and the filter selected by name.
    /// </summary>
    public static EditRowViewModel CreateElementLinkEditRow(this ElementLinkBridge bridge)
    {
        EditRowViewModel editRow = new EditRowViewModel()
        {
            UseFilters = bridge.UseFilters,
            Filters = bridge.Filters
        };
        editRow.SelectedFilter = editRow.Filters.FirstOrDefault<FilterItem>(filter => filter.Name == bridge.SelectedFilter?.Name);
        return editRow;
    }

    /// <summary>
    /// Bounding element rows carry only the filter list, its switch and the filter selected by
    /// name.
    /// </summary>
    public static EditRowViewModel CreateBoundingEditRow(
     this BoundingElementBridge bridge)
    {
        EditRowViewModel editRow = new EditRowViewModel()
        {
            UseFilters = bridge.UseFilters,
            Filters = bridge.Filters
        };
        editRow.SelectedFilter = editRow.Filters.FirstOrDefault<FilterItem>(filter => filter.Name == bridge.SelectedFilter?.Name);
        return editRow;
    }

    /// <summary>
    /// Link bridge rows carry only the filter list, its switch and the filter selected by name.
    /// </summary>
    public static EditRowViewModel CreateLinkEditRow(this LinkBridgeItem bridge)
    {
        EditRowViewModel editRow = new EditRowViewModel()
        {
            UseFilters = bridge.UseFilters,
            Filters = bridge.Filters
        };
        editRow.SelectedFilter = editRow.Filters.FirstOrDefault<FilterItem>(filter => filter.Name == bridge.SelectedFilter?.Name);
        return editRow;
    }

    /// <summary>
    /// Returns the centre of the box enclosing an element's geometry under default Options. The box
    /// covers positive-volume solids (box corners transformed), mesh vertices, and solids and
    /// meshes one level inside geometry instances. If none exist and the element is a family
    /// instance, its subcomponents' view-independent bounding boxes are used. Returns null when
    /// nothing gives a box.
    /// </summary>
    public static XYZ GetElementCenter(this Element element)
    {
        GeometryElement geometryElement = element?.get_Geometry(new Options());
        if (geometryElement == null)
            return null;
        BoundingBoxXYZ boundingBoxXyz = null;
        foreach (GeometryObject geometryObject in geometryElement)
        {
            List<Mesh> meshList = new List<Mesh>();
            List<Solid> solidList = new List<Solid>();
            Solid solid;
            if ((solid = geometryObject as Solid) != null && solid.GetSafeVolume() > 0.0)
            {
                solidList.Add(solid);
            }
            else
            {
                Mesh mesh;
                if ((mesh = geometryObject as Mesh) != null)
                {
                    meshList.Add(mesh);
                }
                else
                {
                    GeometryInstance geometryInstance;
                    if ((geometryInstance = geometryObject as GeometryInstance) != null)
                    {
                        GeometryElement instanceGeometry = null;
                        try
                        {
                            instanceGeometry = geometryInstance.GetInstanceGeometry();
                        }
                        catch (Autodesk.Revit.Exceptions.InternalException)
                        {
                            // An instance whose geometry cannot be read is skipped; the lists are
                            // per geometry object, so nothing gathered earlier is lost.
                            continue;
                        }
                        foreach (GeometryObject instanceObject in instanceGeometry)
                        {
                            Solid solid2;
                            if ((solid2 = instanceObject as Solid) != null && solid2.GetSafeVolume() > 0.0)
                            {
                                solidList.Add(solid2);
                            }
                            else
                            {
                                Mesh instanceMesh;
                                if ((instanceMesh = instanceObject as Mesh) != null)
                                    meshList.Add(instanceMesh);
                            }
                        }
                    }
                }
            }
            foreach (Solid solid2 in solidList)
            {
                BoundingBoxXYZ boundingBox = solid2.GetBoundingBox();
                if (boundingBox == null)
                    continue;

                Transform transform = boundingBox.Transform;
                if (transform == null)
                    continue;
                XYZ minPoint = transform.OfPoint(boundingBox.Min);
                XYZ maxPoint = transform.OfPoint(boundingBox.Max);
                // The box is seeded with a single point and grown through
                // ParameterExtensions.ExpandToInclude, so the first solid does not need special
                // treatment.
                if (boundingBoxXyz == null)
                {
                    boundingBoxXyz = new BoundingBoxXYZ();
                    boundingBoxXyz.Min = minPoint;
                    boundingBoxXyz.Max = minPoint;
                }
                boundingBoxXyz = ParameterExtensions.ExpandToInclude(boundingBoxXyz, minPoint);
                boundingBoxXyz = ParameterExtensions.ExpandToInclude(boundingBoxXyz, maxPoint);
            }
            foreach (Mesh mesh in meshList)
            {
                IList<XYZ> vertices = mesh.Vertices;
                if (boundingBoxXyz == null)
                {
                    boundingBoxXyz = new BoundingBoxXYZ();
                    boundingBoxXyz.Min = vertices[0];
                    boundingBoxXyz.Max = vertices[0];
                }
                foreach (XYZ point in vertices)
                    boundingBoxXyz = ParameterExtensions.ExpandToInclude(boundingBoxXyz, point);
            }
        }
        FamilyInstance familyInstance;
        if (boundingBoxXyz == null && (familyInstance = element as FamilyInstance) != null)
        {
            foreach (ElementId subComponentId in familyInstance.GetSubComponentIds())
            {
                // Subcomponent boxes come from get_BoundingBox(null), the view-independent box,
                // and missing subcomponents are skipped.
                BoundingBoxXYZ boundingBox = element.Document.GetElement(subComponentId)?.get_BoundingBox(null);
                if (boundingBox != null)
                {
                    if (boundingBoxXyz == null)
                        boundingBoxXyz = boundingBox;
                    else
                    {
                        boundingBoxXyz = ParameterExtensions.ExpandToInclude(boundingBoxXyz, boundingBox.Min);
                        boundingBoxXyz = ParameterExtensions.ExpandToInclude(boundingBoxXyz, boundingBox.Max);
                    }
                }
            }
        }
        // Centre is the midpoint of the corners. Example: min (0, 0, 0) and max (2, 4, 6) give (1,
        // 2, 3).
        return boundingBoxXyz == null ? null : (boundingBoxXyz.Min + boundingBoxXyz.Max) / 2.0;
    }

    /// <summary>
    /// Formats a parameter value as text; pReference, defaulting to the parameter itself, supplies
    /// the display unit. For doubles with a unit type, the internal value is converted to that
    /// unit, optionally divided by divideVal, and rounded to two decimals. Example: 10 internal
    /// feet shown in metres is 3.048, and 3.05 after rounding; with divideVal 2 it is 1.52. A null
    /// parameter gives null.
    /// </summary>
    public static string FormatParameterValue(
     this Parameter parameter,
     Parameter pReference,
     bool divideCheck,
     int divideVal = 1)
    {
        if (parameter == null)
            return null;
        if (pReference == null)
            pReference = parameter;
        string str = null;
        switch (parameter.StorageType)
        {
            case StorageType.Integer:
                str = parameter.AsInteger().ToString();
                break;
            case StorageType.Double:
                if (AppServices.AssemblyHelper.HasUnitType(parameter))
                {
                    if (AppServices.AssemblyHelper.HasUnitType(pReference))
                    {
                        double num = UnitUtils.ConvertFromInternalUnits(parameter.AsDouble(), pReference.GetUnitTypeId());
                        if (divideCheck)
                            num /= divideVal;
                        str = Math.Round(num, 2).ToString();
                        break;
                    }
                    // When the parameter has a unit type but the reference does not, Revit's own
                    // display string is used instead of a converted number.
                    str = parameter.AsValueString();
                    break;
                }
                // Doubles without a unit type are written as the raw internal value.
                str = parameter.AsDouble().ToString();
                break;
            case StorageType.String:
            case StorageType.ElementId:
                // Element id parameters usually have no string value, so the display string is the
                // fallback.
                str = parameter.AsString();
                if (str == null)
                    str = parameter.AsValueString();
                break;
        }
        return str;
    }

    /// <summary>
    /// Returns the geometry centres of an element's dependent elements, skipping missing or
    /// uncategorised ones. It also skips any whose category name contains the sketch category text
    /// and any that are not model categories.
    /// </summary>
    public static List<XYZ> GetDependentElementPoints(this Element element)
    {
        Document document = element.Document;
        List<XYZ> xyzList = new List<XYZ>();
        IList<ElementId> dependentElements = element.GetDependentElements(null);
        foreach (ElementId id in dependentElements)
        {
            Element dependent = document.GetElement(id);
            if (dependent == null)
                continue;
            Category category = dependent.Category;
            if (category == null)
                continue;
            if (category.Name.Contains(UiText.SketchCategoryName()))
                continue;
            if (category.CategoryType != CategoryType.Model)
                continue;
            XYZ xyz = dependent.GetElementCenter();
            if (xyz != null)
                xyzList.Add(xyz);
        }
        return xyzList;
    }

    /// <summary>
    /// Builds a box from GetSolidOrMeshVertices, so solids add their box corners and meshes add
    /// every vertex. Exact FamilyInstance elements without such geometry fall back to the union of
    /// their subcomponents' boxes, computed recursively. Returns null when there is no geometry or
    /// no subcomponent box.
    /// </summary>
    public static BoundingBoxXYZ GetElementBoundingBox(this Element element)
    {
        Document document = element?.Document;
        if (element == null)
            return null;
        BoundingBoxXYZ boundingBoxXyz = null;
        foreach (XYZ point in element.GetSolidOrMeshVertices())
        {
            if (boundingBoxXyz == null)
            {
                boundingBoxXyz = new BoundingBoxXYZ();
                boundingBoxXyz.Min = point;
                boundingBoxXyz.Max = point;
            }
            else
                boundingBoxXyz = ParameterExtensions.ExpandToInclude(boundingBoxXyz, point);
        }
        Type type = element.GetType();
        if (boundingBoxXyz == null && type == typeof(FamilyInstance))
        {
            FamilyInstance familyInstance = element as FamilyInstance;
            foreach (ElementId subComponentId in familyInstance.GetSubComponentIds())
            {
                BoundingBoxXYZ subComponentBox = document.GetElement(subComponentId).GetElementBoundingBox();
                if (subComponentBox != null)
                {
                    if (boundingBoxXyz == null)
                    {
                        boundingBoxXyz = subComponentBox;
                    }
                    else
                    {
                        boundingBoxXyz = ParameterExtensions.ExpandToInclude(boundingBoxXyz, subComponentBox.Min);
                        boundingBoxXyz = ParameterExtensions.ExpandToInclude(boundingBoxXyz, subComponentBox.Max);
                    }
                }
            }
        }
        return boundingBoxXyz;
    }


    /// <summary>
    /// Wraps every phase of the document, in document order, as a PhaseItem for binding.
    /// </summary>
    public static ObservableCollection<PhaseItem> GetPhaseItems(this Document document)
    {
        List<PhaseItem> phaseItems = new List<PhaseItem>();
        foreach (Phase phase in document.Phases)
        {
            PhaseItem phaseItem = new PhaseItem()
            {
                IdInt = ElementIdConverter.ToInt(phase.Id),
                Name = phase.Name
            };
            phaseItems.Add(phaseItem);
        }
        return new ObservableCollection<PhaseItem>(phaseItems);
    }

    /// <summary>
    /// With IncludePreviousPhases, returns the ids of the target phases up to and including the
    /// selected one; otherwise only the selected id. Example: phases A, B, C with B selected give
    /// [A, B]. If the selection is not in the list, IndexOf gives −1 and the result is empty.
    /// </summary>
    public static List<ElementId> GetTargetPhaseIds(this BaseParameterBridge bridge)
    {
        List<ElementId> elementIdList = new List<ElementId>();
        if (bridge.IncludePreviousPhases)
        {
            elementIdList = (
                from item in bridge.TargetPhases.Take<PhaseItem>(bridge.TargetPhases.IndexOf(bridge.SelectedTargetPhase) + 1)
                select new ElementId((long)item.IdInt)).ToList<ElementId>();

        }
        else
            elementIdList.Add(new ElementId((long)bridge.SelectedTargetPhase.IdInt));
        return elementIdList;
    }

    /// <summary>
    /// Same rule as GetTargetPhaseIds, applied to a link bridge's Phases and SelectedPhase.
    /// </summary>
    public static List<ElementId> GetLinkPhaseIds(this BaseLinkBridge bridge)
    {
        List<ElementId> elementIdList = new List<ElementId>();
        if (bridge.IncludePreviousPhases)
        {
            elementIdList = (
                from item in bridge.Phases.Take<PhaseItem>(bridge.Phases.IndexOf(bridge.SelectedPhase) + 1)
                select new ElementId((long)item.IdInt)).ToList<ElementId>();

        }
        else
            elementIdList.Add(new ElementId((long)bridge.SelectedPhase.IdInt));
        return elementIdList;
    }

    /// <summary>
    /// Reading Volume can throw for some solids; those count as 0.0 and are then treated as empty
    /// by every caller.
    /// </summary>
    public static double GetSafeVolume(this Solid solid)
    {
        try
        {
            return solid.Volume;
        }
        catch (Exception)
        {
            return 0.0;
        }
    }


    /// <summary>
    /// Maps each wall embedded in another wall to the width of the wall hosting it. The FindInserts
    /// flags exclude rectangular openings and shadows but include embedded walls and shared
    /// embedded inserts. If two walls report the same insert, the later one in collector order
    /// wins.
    /// </summary>
    public static Dictionary<ElementId, double> GetWallWidthsByInsert(this Document document)
    {
        Dictionary<ElementId, double> wallWidths = new Dictionary<ElementId, double>();
        foreach (Wall wall in new FilteredElementCollector(document).OfClass(typeof(Wall)))
        {
            foreach (ElementId insertId in wall.FindInserts(false, false, true, true))
            {
                if (document.GetElement(insertId) is Wall insertedWall)
                    wallWidths[insertedWall.Id] = wall.Width;
            }
        }
        return wallWidths;
    }

    /// <summary>
    /// Returns the two plan extents of an element's bounding box, larger first. x is the Y extent
    /// and y the X extent, both measured at the box's minimum Z. Example: 2.0 along X and 0.3 along
    /// Y give [2.0, 0.3]. Returns null when no box can be built.
    /// </summary>
    public static List<double> GetBoundingDimensions(this Element element)
    {
        BoundingBoxXYZ boundingBox = element != null ? element.GetElementBoundingBox() : null;
        if (boundingBox == null)
            return null;
        XYZ min = boundingBox.Min;
        XYZ max = boundingBox.Max;
        XYZ point1 = new XYZ(max.X, max.Y, min.Z);
        XYZ point2 = new XYZ(min.X, max.Y, min.Z);
        double x = point2.DistanceTo(min);
        double y = point2.DistanceTo(point1);
        return !(x > y) ? new List<double>()
    {
      y,
      x
    } : new List<double>()
    {
      x,
      y
    };
    }
}
