// Stand-in for the Autodesk Revit 2026 API (RevitAPI.dll): elements and their kinds; every value comes from what the in-memory model was given.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
namespace Autodesk.Revit.DB
{
    public class Category
    {
        /// <summary>
        /// Revit's Category has no public constructor; this stub builds categories directly.
        /// </summary>
        public Category(BuiltInCategory category, string name) { Id = new ElementId(category); Name = name; }
        public ElementId Id { get; set; } = ElementId.InvalidElementId;
        public string Name { get; set; }
        public bool IsTagCategory { get; set; }
        public Category Parent { get; set; }
        public bool AllowsBoundParameters { get; set; } = true;
        public CategoryType CategoryType { get; set; } = CategoryType.Model;
        public bool IsVisibleInUI { get; set; } = true;
    }
    public class Element
    {
        readonly List<Parameter> parameters = new List<Parameter>();
        readonly Dictionary<BuiltInParameter, Parameter> builtIn = new Dictionary<BuiltInParameter, Parameter>();
        ElementId levelId = ElementId.InvalidElementId, typeId = ElementId.InvalidElementId;
        /// <summary>
        /// Id and Document are settable in this stub so a model can be built by hand; in Revit they
        /// are read-only.
        /// </summary>
        public ElementId Id { get; set; }
        public virtual string Name { get; set; } = "";
        public Category Category { get; set; }
        public Document Document { get; set; }
        public Location Location { get; set; }
        public virtual ElementId LevelId { get => levelId; set => levelId = value ?? ElementId.InvalidElementId; }
        public ElementId TypeId { get => typeId; set => typeId = value ?? ElementId.InvalidElementId; }
        public ElementId CreatedPhaseId { get; set; } = ElementId.InvalidElementId;
        public ElementId DemolishedPhaseId { get; set; } = ElementId.InvalidElementId;
        public bool IsValidObject { get; set; } = true;
        public GeometryElement Geometry { get; set; }
        public BoundingBoxXYZ BoundingBox { get; set; }
        public List<ElementId> DependentElementIds { get; } = new List<ElementId>();
        internal virtual BuiltInCategory DefaultCategory => BuiltInCategory.INVALID;
        public Parameter AddParameter(Parameter parameter) { parameter.Element = this; parameters.Add(parameter); return parameter; }
        public Parameter SetParameter(BuiltInParameter id, Parameter parameter) { parameter.Element = this; builtIn[id] = parameter; return parameter; }
        public ParameterSet Parameters => new ParameterSet(builtIn.Values.Concat(parameters));
        public Parameter LookupParameter(string name) => Parameters.FirstOrDefault(p => p.Definition.Name == name);
        public Parameter get_Parameter(BuiltInParameter parameterId) => builtIn.TryGetValue(parameterId, out Parameter p) ? p : null;
        public virtual ElementId GetTypeId() => TypeId;
        /// <summary>
        /// The options here and the view below are ignored, and both methods return whatever was
        /// assigned, or null, while Revit works out geometry and boxes from the element itself.
        /// </summary>
        public GeometryElement get_Geometry(Options options) => Geometry;
        public BoundingBoxXYZ get_BoundingBox(View view) => BoundingBox;
        public GeometryObject GetGeometryObjectFromReference(Reference reference) => reference != null && reference.ElementId == Id ? reference.GeometryObject : null;
        public IList<ElementId> GetDependentElements(ElementFilter filter) => DependentElementIds
            .Where(id => Document?.GetElement(id) is Element e && (filter == null || filter.PassesFilter(e))).ToList();
        public ElementOnPhaseStatus GetPhaseStatus(ElementId phaseId)
        {
            PhaseArray phases = Document?.Phases;
            int c = phases?.IndexOf(CreatedPhaseId) ?? -1, p = phases?.IndexOf(phaseId) ?? -1, d = phases?.IndexOf(DemolishedPhaseId) ?? -1;
            if (c < 0 || p < 0) return ElementOnPhaseStatus.None;
            if (c > p) return ElementOnPhaseStatus.Future;
            if (d >= 0 && d < p) return ElementOnPhaseStatus.Past;
            if (c == p && d == p) return ElementOnPhaseStatus.Temporary;
            if (d == p) return ElementOnPhaseStatus.Demolished;
            return c == p ? ElementOnPhaseStatus.New : ElementOnPhaseStatus.Existing;
        }
    }
    public class ElementType : Element { }
    public class Level : Element
    {
        public double ProjectElevation { get; set; }
    }
    public class Phase : Element { }
    public class SpatialElement : Element
    {
        Level level;
        public Level Level { get => level ?? Document?.GetElement(base.LevelId) as Level; set => level = value; }
        public override ElementId LevelId { get => level?.Id ?? base.LevelId; set { level = null; base.LevelId = value; } }
        public ElementId PhaseId
        {
            get => get_Parameter(BuiltInParameter.ROOM_PHASE_ID)?.AsElementId() ?? ElementId.InvalidElementId;
            set => SetParameter(BuiltInParameter.ROOM_PHASE_ID, new Parameter("Phase Id", StorageType.ElementId, value, true));
        }
    }
    public class Instance : Element
    {
        public Transform Transform { get; set; } = Transform.Identity;
        public Transform GetTotalTransform() => new Transform(Transform ?? Transform.Identity);
    }
    public class FamilyInstance : Instance
    {
        static T Pick<T>(Dictionary<ElementId, T> map, Phase phase) where T : class => phase?.Id != null && map.TryGetValue(phase.Id, out T v) ? v : null;
        public Element Host { get; set; }
        public XYZ FacingOrientation { get; set; } = XYZ.BasisY;
        public XYZ HandOrientation { get; set; } = XYZ.BasisX;
        public XYZ CalculationPoint { get; set; }
        public XYZ FromCalculationPoint { get; set; }
        public XYZ ToCalculationPoint { get; set; }
        /// <summary>
        /// This is true only when a point was assigned by hand; in Revit it reflects the family's
        /// own setting.
        /// </summary>
        public bool HasSpatialElementCalculationPoint => CalculationPoint != null;
        public bool HasSpatialElementFromToCalculationPoints => FromCalculationPoint != null && ToCalculationPoint != null;
        public XYZ GetSpatialElementCalculationPoint() => CalculationPoint
            ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException("The family instance has no spatial element calculation point.");
        public IList<XYZ> GetSpatialElementFromToCalculationPoints() => HasSpatialElementFromToCalculationPoints ? new List<XYZ> { FromCalculationPoint, ToCalculationPoint }
            : throw new Autodesk.Revit.Exceptions.InvalidOperationException("The family instance has no from/to calculation points.");
        /// <summary>
        /// get_Room and the other lookups below return only what was stored in these dictionaries
        /// under the phase's id, while Revit works out the room or space from the instance's
        /// position in that phase.
        /// </summary>
        public Dictionary<ElementId, Room> Rooms { get; } = new Dictionary<ElementId, Room>();
        public Dictionary<ElementId, Room> FromRooms { get; } = new Dictionary<ElementId, Room>();
        public Dictionary<ElementId, Room> ToRooms { get; } = new Dictionary<ElementId, Room>();
        public Dictionary<ElementId, Space> Spaces { get; } = new Dictionary<ElementId, Space>();
        public Room get_Room(Phase phase) => Pick(Rooms, phase);
        public Room get_FromRoom(Phase phase) => Pick(FromRooms, phase);
        public Room get_ToRoom(Phase phase) => Pick(ToRooms, phase);
        public Space get_Space(Phase phase) => Pick(Spaces, phase);
        public List<ElementId> SubComponentIds { get; } = new List<ElementId>();
        public ICollection<ElementId> GetSubComponentIds() => SubComponentIds.ToList();
    }
    public class HostObject : Element
    {
        public List<Face> TopFaces { get; } = new List<Face>();
    }
    public static class HostObjectUtils
    {
        /// <summary>
        /// The faces come from the TopFaces list filled in by hand, not from the element's geometry
        /// as in Revit.
        /// </summary>
        public static IList<Reference> GetTopFaces(HostObject hostObject) => hostObject.TopFaces.Select(f => new Reference(hostObject.Id) { GeometryObject = f }).ToList();
    }
    public class WallType : ElementType
    {
        public double Width { get; set; }
        public WallKind Kind { get; set; } = WallKind.Basic;
    }
    public class CurtainGrid
    {
        public List<ElementId> MullionIds { get; } = new List<ElementId>();
        public ICollection<ElementId> GetMullionIds() => MullionIds.ToList();
    }
    public class Wall : HostObject
    {
        WallType wallType;
        internal override BuiltInCategory DefaultCategory => BuiltInCategory.OST_Walls;
        public WallType WallType { get => wallType ?? Document?.GetElement(TypeId) as WallType; set => wallType = value; }
        public override ElementId GetTypeId() => wallType?.Id ?? TypeId;
        public double Width => WallType?.Width ?? 0;
        public CurtainGrid CurtainGrid { get; set; }
        public List<ElementId> EmbeddedWallIds { get; } = new List<ElementId>();
        /// <summary>
        /// Only includeEmbeddedWalls changes the result; the other three arguments are ignored,
        /// unlike in Revit.
        /// </summary>
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts)
        {
            var ids = Document == null ? new List<ElementId>() : Document.AllElements.OfType<FamilyInstance>().Where(f => f.Host != null && f.Host.Id == Id).Select(f => f.Id).ToList();
            if (includeEmbeddedWalls) ids.AddRange(EmbeddedWallIds);
            return ids;
        }
    }
    public class Floor : HostObject { internal override BuiltInCategory DefaultCategory => BuiltInCategory.OST_Floors; }
    public class Ceiling : HostObject { internal override BuiltInCategory DefaultCategory => BuiltInCategory.OST_Ceilings; }
    public class RoofBase : HostObject { internal override BuiltInCategory DefaultCategory => BuiltInCategory.OST_Roofs; }
    public class MEPCurve : HostObject
    {
        public Level ReferenceLevel { get; set; }
    }
    public class MEPSystem : Element
    {
        public FamilyInstance BaseEquipment { get; set; }
        public ElementSet Elements { get; } = new ElementSet();
    }
    public class RevitLinkType : ElementType
    {
        public bool Loaded { get; set; } = true;
        public static bool IsLoaded(Document document, ElementId typeId) => document?.GetElement(typeId) is RevitLinkType t && t.Loaded;
    }
    public class RevitLinkInstance : Instance
    {
        public Document LinkDocument { get; set; }
        public Document GetLinkDocument() => RevitLinkType.IsLoaded(Document, GetTypeId()) ? LinkDocument : null;
    }
    public class ParameterFilterElement : Element
    {
        ElementFilter filter;
        /// <summary>
        /// The categories argument is neither checked nor stored in this stub, whereas Revit's
        /// filter element keeps the categories it was created with.
        /// </summary>
        public static ParameterFilterElement Create(Document document, string name, ICollection<ElementId> categories, ElementFilter elementFilter = null)
        {
            if (document.AllElements.OfType<ParameterFilterElement>().Any(f => f.Name == name))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A filter named '" + name + "' already exists.");
            return document.AddElement(new ParameterFilterElement { Name = name, filter = elementFilter });
        }
        public ElementFilter GetElementFilter() => filter;
    }
    public class View : Element { }
    public class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily { get; set; }
    }
    public class View3D : View
    {
        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            if (!(document.GetElement(viewFamilyTypeId) is ViewFamilyType t) || t.ViewFamily != ViewFamily.ThreeDimensional)
                throw new Autodesk.Revit.Exceptions.ArgumentException("viewFamilyTypeId is not a 3D ViewFamilyType of this document.");
            var view = new View3D { Name = "{3D}", TypeId = viewFamilyTypeId };
            int n = document.Phases.Size;
            view.SetParameter(BuiltInParameter.VIEW_PHASE, new Parameter("Phase", StorageType.ElementId, n > 0 ? document.Phases.get_Item(n - 1).Id : ElementId.InvalidElementId));
            view.SetParameter(BuiltInParameter.VIEW_PHASE_FILTER, new Parameter("Phase Filter", StorageType.ElementId, ElementId.InvalidElementId));
            return document.AddElement(view);
        }
    }
    public class PhaseFilter : Element
    {
        readonly Dictionary<ElementOnPhaseStatus, PhaseStatusPresentation> presentations = new Dictionary<ElementOnPhaseStatus, PhaseStatusPresentation>();
        public static PhaseFilter Create(Document document, string name)
        {
            if (document.AllElements.OfType<PhaseFilter>().Any(f => f.Name == name))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A phase filter named '" + name + "' already exists.");
            return document.AddElement(new PhaseFilter { Name = name });
        }
        public void SetPhaseStatusPresentation(ElementOnPhaseStatus status, PhaseStatusPresentation presentation) => presentations[status] = presentation;
    }
}
namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement
    {
        internal override BuiltInCategory DefaultCategory => BuiltInCategory.OST_Rooms;
        public Level UpperLimit { get; set; }
        public double BaseOffset { get; set; }
        public double LimitOffset { get; set; }
    }
    public class Railing : Element
    {
        public List<Curve> Path { get; } = new List<Curve>();
        public IList<Curve> GetPath() => Path.ToList();
    }
}
namespace Autodesk.Revit.DB.Mechanical
{
    public class Space : SpatialElement
    {
        internal override BuiltInCategory DefaultCategory => BuiltInCategory.OST_MEPSpaces;
        public Level UpperLimit { get; set; }
        public double BaseOffset { get; set; }
        public double LimitOffset { get; set; }
    }
    public class MechanicalSystem : MEPSystem
    {
        public ElementSet DuctNetwork { get; } = new ElementSet();
    }
}
namespace Autodesk.Revit.DB.Plumbing
{
    public class PipingSystem : MEPSystem
    {
        public ElementSet PipingNetwork { get; } = new ElementSet();
    }
}
