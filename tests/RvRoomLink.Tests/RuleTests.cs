/*
 * Tests the rules behind the room-link jobs. Each test works on a fresh host document and the
 * `DocData` models built for it, then drives rows of the parameter and link models or calls the
 * static helpers directly. Two tests change shared static state: `App.IsRefreshing` and the add-in
 * progress monitor. Each of them sets that state back before it ends, so later tests start clean.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AppServices;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using DataFactory;
using RevitHelpers;
using RevitLinkModels;
using RvRoomLink.DataModels;
using RvUtils.DataModels;
using Xunit;

namespace RvRoomLink.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// xUnit builds a new instance of this class for every test, so each test gets its own
        /// application and host document; the link documents that tests create are added to this
        /// same application.
        /// </summary>
        private readonly Application application = Harness.NewApplication();
        private readonly Document host;
        private readonly DocData data;

        /// <summary>
        /// The order matters: the host must exist before the entry command runs against it, and
        /// `DocData` is refreshed only after that command, so its models describe this host.
        /// </summary>
        public RuleTests()
        {
            host = Harness.NewDocument(application, "Host");
            Harness.Click(new EntryCommand(), application, host);
            data = Harness.RefreshDocData(ModeKind.First);
        }

        [Fact]
        public void PhaseIds_ArePhasesUpToTheChosenOne_OnlyWithPreviousPhases()
        {
            // Row 0 of each collection is the default row that the refresh produced; the test adds
            // no rows of its own.
            var row = (ParameterBridgeItem)data.ParamModel.ParamBridgeCollection[0];
            var linkRow = (LinkBridgeItem)data.LinkModel.LinkBridgeCollection[0];
            linkRow.SelectedLink = linkRow.Links.Pick(l => l.Name, "Host");
            row.SelectedTargetPhase = row.TargetPhases.Pick(p => p.Name, "New Construction");
            linkRow.SelectedPhase = linkRow.Phases.Pick(p => p.Name, "New Construction");
            // The host has the phases Existing and New Construction, and Existing comes first, as
            // the ordered result further down expects.
            ElementId existing = host.Phase("Existing").Id, newConstruction = host.Phase("New Construction").Id;

            // When previous phases are off, only the chosen phase id is returned.
            Assert.Equal(new[] { newConstruction }, row.GetTargetPhaseIds());
            Assert.Equal(new[] { newConstruction }, linkRow.GetLinkPhaseIds());
            // This chained assignment turns on previous phases for both rows at once.
            row.IncludePreviousPhases = linkRow.IncludePreviousPhases = true;
            // When previous phases are on, the result lists every phase up to and including the
            // chosen one, in phase order.
            Assert.Equal(new[] { existing, newConstruction }, row.GetTargetPhaseIds());
            Assert.Equal(new[] { existing, newConstruction }, linkRow.GetLinkPhaseIds());
        }

        [Fact]
        public void CollectElementIds_ByCategoryAllCategoriesSelectionPhaseStatusAndFilter()
        {
            // The chair is created in the default phase, the table in Existing, and the box in New
            // Construction under Generic Models. These three let each collection mode keep a
            // different subset.
            Element chair = host.AddFurniture("Chair", XYZ.Zero);
            Element table = host.AddFurniture("Table", XYZ.Zero, "Existing");
            Element box = host.AddElement(new FamilyInstance { Name = "Box", CreatedPhaseId = host.Phase("New Construction").Id });
            box.Category = host.Settings.Categories.get_Item(BuiltInCategory.OST_GenericModel);
            // The filter's category list is empty, and only its element filter for Generic Models
            // limits what it matches.
            ParameterFilterElement onlyGeneric = ParameterFilterElement.Create(host, "Generic only", new List<ElementId>(), new ElementCategoryFilter(BuiltInCategory.OST_GenericModel));
            // Only the table is selected; the selection mode checked last must return exactly this
            // id.
            new UIDocument(host).Selection.SetElementIds(new List<ElementId> { table.Id });
            // `AddParam` adds a second row, so index 1 is that new row.
            data.ParamModel.AddParam();
            var row = (ParameterBridgeItem)data.ParamModel.ParamBridgeCollection[1];
            row.SelectedTargetPhase = row.TargetPhases.Pick(p => p.Name, "New Construction");

            // With Furniture chosen, the table is left out because it belongs to the earlier
            // Existing phase.
            row.SelectedCat = row.CatCollection.Pick(c => c.Name, "Furniture");
            Assert.Equal(new[] { chair.Id }, RoomLinkExtensions.CollectElementIds(row));
            // With previous phases on, the Existing table now passes the phase check.
            row.IncludePreviousPhases = true;
            Assert.Equal(new[] { chair.Id, table.Id }, RoomLinkExtensions.CollectElementIds(row));
            row.IncludePreviousPhases = false;
            // In the all-categories mode the table is dropped again by the phase check, and the
            // generic box joins the chair.
            row.SelectedCat = row.CatCollection.Pick(c => c.Name, UiText.AllCategories());
            Assert.Equal(new[] { chair.Id, box.Id }, RoomLinkExtensions.CollectElementIds(row));
            // Turning filters on narrows the all-categories result to the element that the filter
            // matches.
            row.UseFilters = true;
            row.SelectedFilter = row.Filters.Pick(f => f.Name, "Generic only");
            Assert.Equal(new[] { box.Id }, RoomLinkExtensions.CollectElementIds(row));
            // The table comes back even though it fails both the phase check and the active
            // filter, so the selection mode returns the selected ids as they are.
            row.SelectedCat = row.CatCollection.Pick(c => c.Name, UiText.CurrentSelection());
            Assert.Equal(new[] { table.Id }, RoomLinkExtensions.CollectElementIds(row));
        }

        [Fact]
        public void BuildLinkSources_SkipsAnUnloadedLinkAndAMissingPhase()
        {
            // The link is added and then its type is marked as not loaded, so the row that points
            // at this instance refers to an unloaded link.
            Document link = Harness.NewDocument(application, "Arch");
            RevitLinkInstance instance = host.AddLink(link);
            ((RevitLinkType)host.GetElement(instance.GetTypeId())).Loaded = false;
            var unloaded = new LinkBridgeItem { SelectedLink = new LinkItem { Name = "Arch", IdInt = ElementIdConverter.ToInt(instance.Id), Phases = new ObservableCollection<PhaseItem>() } };
            unloaded.SelectedPhase = new PhaseItem { Name = "Existing" };
            // `App.HostLinkId` marks the host itself as the source. Demolition is a phase the host
            // does not have.
            var missingPhase = new LinkBridgeItem { SelectedLink = new LinkItem { Name = "Host", IdInt = App.HostLinkId, Phases = new ObservableCollection<PhaseItem>() } };
            missingPhase.SelectedPhase = new PhaseItem { Name = "Demolition" };
            // The valid row shares the host `LinkItem` and asks for a phase that exists.
            var valid = new LinkBridgeItem { SelectedLink = missingPhase.SelectedLink };
            valid.SelectedPhase = new PhaseItem { Name = "Existing" };

            host.AddRoom("Office", new XYZ(0, 0, 0), new XYZ(20, 20, 10), host.AddLevel(0));

            // Out of the three rows, only the valid one yields a source: the host document itself,
            // flagged as the host.
            LinkTransformContext source = Assert.Single(RoomLinkExtensions.BuildLinkSources(host, new List<BaseLinkBridge> { unloaded, missingPhase, valid }));
            Assert.Same(host, source.Document);
            Assert.True(source.IsHostDocument);
            // Listing source parameters still works when one of the rows points at an unloaded
            // link.
            Assert.Contains(RoomLinkExtensions.GetLinkSourceParams(new List<LinkBridgeItem> { unloaded, valid }), p => p.Name == "Name");
        }

        [Fact]
        public void ChoosingAnotherLink_DropsThePhaseThatItsModelLacks()
        {
            // The Arch model has only Phase 1, so it lacks the Existing phase chosen below.
            Document link = application.AddDocument(new Document("Arch", "/models/Arch.rvt"));
            link.AddPhase("Phase 1");
            host.AddLink(link);
            // `RefreshLinks` must run after the link is added so that Arch appears in the row's
            // Links.
            data.LinkModel.RefreshLinks();
            var linkRow = (LinkBridgeItem)data.LinkModel.LinkBridgeCollection[0];
            linkRow.Choose("Host", "Existing");

            // Switching the row to Arch clears the chosen phase, because Arch has no phase with
            // that name.
            linkRow.SelectedLink = linkRow.Links.Pick(l => l.Name, "Arch");

            Assert.Null(linkRow.SelectedPhase);
        }

        [Fact]
        public void CalculationPoints_OfALinkedRailing_AreItsBalustersInItsOwnModel()
        {
            Document link = Harness.NewDocument(application, "Arch");
            // The baluster's solid spans 4..6 in X and Y and 0..2 in Z, so its centre is (5, 5,
            // 1).
            Element baluster = link.AddElement(new Element { Geometry = new GeometryElement(new GeometryObject[] { new Solid(8, new BoundingBoxXYZ(new XYZ(4, 4, 0), new XYZ(6, 6, 2))) }) });
            baluster.Category = link.Settings.Categories.get_Item(BuiltInCategory.OST_GenericModel);
            Railing railing = link.AddElement(new Railing());
            // The railing has no geometry of its own. Its only dependent element is the baluster.
            railing.DependentElementIds.Add(baluster.Id);

            // The option settings come from the options model; both lookup dictionaries start
            // empty.
            List<XYZ> points = railing.GetCalculationPoints(data.OptionsModel.CreateOptionSettings(), new Dictionary<ElementId, double>(), new Dictionary<int, XYZ>());

            // One baluster gives one point: the centre of its bounding box, in the link's
            // coordinates.
            XYZ center = Assert.Single(points);
            Assert.Equal((5.0, 5.0, 1.0), (center.X, center.Y, center.Z));
        }

        [Fact]
        public void RoomDataToElements_DividesTheValue_CountsTheElements_AndKeepsValuesWhenNotOverwriting()
        {
            // The office spans 0..20 in X and Y. Desks 1 and 2 lie inside it, and desk 3 at (50,
            // 50) lies outside.
            Level level = host.AddLevel(0);
            Room office = host.AddRoom("Office", new XYZ(0, 0, 0), new XYZ(20, 20, 10), level);
            office.AddParameter(new Parameter("Budget", UnitUtils.ConvertToInternalUnits(10, UnitTypeId.Meters), UnitTypeId.Meters));
            office.AddParameter(new Parameter("Occupants", 0));
            var desks = new[] { host.AddFurniture("Desk 1", new XYZ(5, 5, 1)), host.AddFurniture("Desk 2", new XYZ(10, 5, 1)), host.AddFurniture("Desk 3", new XYZ(50, 50, 1)) };
            ((FamilyInstance)desks[2]).Rooms[host.Phase("New Construction").Id] = office;
            // Every desk gets an empty Share length parameter. Desk 3 was tied to the office for
            // New Construction through its `Rooms` map, so it counts as being in the room despite
            // its position.
            foreach (Element desk in desks) desk.AddParameter(new Parameter("Share", StorageType.Double, null, false, UnitTypeId.Meters));
            // Desk 2 already holds 1 m, so with overwriting off its value must survive.
            desks[1].LookupParameter("Share").Set(UnitUtils.ConvertToInternalUnits(1, UnitTypeId.Meters));
            var linkRow = (LinkBridgeItem)data.LinkModel.LinkBridgeCollection[0];
            linkRow.Choose("Host", "New Construction");
            var row = (ParameterBridgeItem)data.ParamModel.ParamBridgeCollection[0];
            row.SelectedCat = row.CatCollection.Pick(c => c.Name, "Furniture");
            row.Choose("Budget", "Share", "New Construction");
            // This chained assignment turns on both dividing the value and writing the element
            // count.
            row.DistributeValue = row.RecordElementCount = true;
            row.SelectedElemCountParam = row.SourceParams.Pick(p => p.Name, "Occupants");
            row.OverwriteVals = false;

            List<LinkTransformContext> sources = RoomLinkExtensions.BuildLinkSources(host, data.LinkModel.LinkBridgeCollection.ToList());
            // `RunRoomDataBridge` is private, so the harness calls it by reflection with the row,
            // the collected ids, a true flag and the sources.
            var results = (List<ResultItem>)Harness.CallPrivate(typeof(BridgeExtensions), "RunRoomDataBridge", row, RoomLinkExtensions.CollectElementIds(row), true, sources);

            double Share(Element desk) => UnitUtils.ConvertFromInternalUnits(desk.LookupParameter("Share").AsDouble(), UnitTypeId.Meters);
            // All three desks are counted, desk 2 included, even though its value is kept.
            Assert.Equal(3, office.LookupParameter("Occupants").AsInteger());
            // The 10 m budget divided by 3 desks is expected as 3.33 m at six decimal places, so
            // the written share carries two decimals rather than 3.333…
            Assert.Equal(3.33, Share(desks[0]), 6);
            Assert.Equal(1, Share(desks[1]), 6);
            Assert.Equal(3.33, Share(desks[2]), 6);
            // The results report the kept value for desk 2 and the count written to the office,
            // each message built from the `UiText` pieces and the parameter name.
            Assert.Contains(results, r => r.Id == ElementIdConverter.ToInt(desks[1].Id) && r.Result == UiText.KeptValue() + "Share" + UiText.OverwriteOff());
            Assert.Contains(results, r => r.Id == ElementIdConverter.ToInt(office.Id) && r.Result == UiText.ElementCountWritten() + "Occupants" + UiText.QuoteEnd());
        }

        [Fact]
        public void RoomDataToElements_ACancelledRunWritesNothing()
        {
            Level level = host.AddLevel(0);
            host.AddRoom("Office", new XYZ(0, 0, 0), new XYZ(20, 20, 10), level);
            Element desk = host.AddFurniture("Desk", new XYZ(5, 5, 1));
            var linkRow = (LinkBridgeItem)data.LinkModel.LinkBridgeCollection[0];
            linkRow.Choose("Host", "New Construction");
            var row = (ParameterBridgeItem)data.ParamModel.ParamBridgeCollection[0];
            row.SelectedCat = row.CatCollection.Pick(c => c.Name, "Furniture");
            row.Choose("Name", "Comments", "New Construction");
            List<LinkTransformContext> sources = RoomLinkExtensions.BuildLinkSources(host, data.LinkModel.LinkBridgeCollection.ToList());

            // The shared progress monitor is cancelled before the run and reset right after, so
            // the cancelled state does not carry over into other tests.
            AddinCore.AddinContext.GetProgressMonitor().Cancel();
            var results = (List<ResultItem>)Harness.CallPrivate(typeof(BridgeExtensions), "RunRoomDataBridge", row, RoomLinkExtensions.CollectElementIds(row), true, sources);
            AddinCore.AddinContext.GetProgressMonitor().ResetWindow();

            // A cancelled run returns no results and leaves the desk's Comments unset.
            Assert.Empty(results);
            Assert.False(desk.LookupParameter("Comments").HasValue);
        }

        [Fact]
        public void FormatParameterValue_UsesTheReferenceUnitAndDivides()
        {
            // 3000 mm is stored in internal units; the formatted text is expected back in
            // millimetres.
            var length = new Parameter("Length", UnitUtils.ConvertToInternalUnits(3000, UnitTypeId.Millimeters), UnitTypeId.Millimeters);
            var plain = new Parameter("Factor", 2.5);

            // With dividing on and a divisor of 2, 3000 mm becomes 1500.
            Assert.Equal(1500.0.ToString(), RoomLinkExtensions.FormatParameterValue(length, length, true, 2));
            Assert.Equal(3000.0.ToString(), RoomLinkExtensions.FormatParameterValue(length, length, false, 2));
            // When the reference parameter has no unit, the result is the length's own
            // `AsValueString` text.
            Assert.Equal(length.AsValueString(), RoomLinkExtensions.FormatParameterValue(length, plain, true, 2));
            // A unitless double is expected as 2.5 even with dividing on and a divisor of 2.
            Assert.Equal(2.5.ToString(), RoomLinkExtensions.FormatParameterValue(plain, plain, true, 2));
            // An integer with a null reference is expected as its plain digits.
            Assert.Equal("7", RoomLinkExtensions.FormatParameterValue(new Parameter("Count", 7), null, true, 2));
            // An unset string parameter gives null rather than text.
            Assert.Null(RoomLinkExtensions.FormatParameterValue(new Parameter("Empty", StorageType.String), null, false));
        }

        [Fact]
        public void AddParameterValueAndSetFromString_ForTextIntegerAndLength()
        {
            var text = new Parameter("Text", "A");
            var count = new Parameter("Count", 2);
            var length = new Parameter("Length", 1.0, UnitTypeId.Feet);
            // The fourth argument marks Area as read-only, which the failed write below relies on.
            var readOnly = new Parameter("Area", StorageType.Double, 1.0, true);

            // Text values are joined with the combined-value separator.
            Assert.True(ParameterExtensions.AddParameterValue(text, new Parameter("Other", "B")));
            // Integer values are added: 2 + 3 gives 5.
            Assert.True(ParameterExtensions.AddParameterValue(count, new Parameter("Other", 3)));
            // 304.8 mm equals 1 ft, so the length becomes 2.0 in internal feet.
            Assert.True(ParameterExtensions.AddParameterValue(length, new Parameter("Other", UnitUtils.ConvertToInternalUnits(304.8, UnitTypeId.Millimeters), UnitTypeId.Millimeters)));
            // Text that cannot be an integer is rejected, and the count stays 5.
            Assert.False(ParameterExtensions.AddParameterValue(count, new Parameter("Other", "three")));
            Assert.Equal(("A" + UiText.CombinedValueSeparator() + "B", 5, 2.0), (text.AsString(), count.AsInteger(), length.AsDouble()));

            Assert.True(AssemblyHelper.SetFromString(text, "C"));
            Assert.True(AssemblyHelper.SetFromString(count, "9"));
            Assert.False(AssemblyHelper.SetFromString(count, "nine"));
            // "3" is read as 3.0 in internal units, matching this parameter's feet.
            Assert.True(AssemblyHelper.SetFromString(length, "3"));
            // The write to the read-only parameter fails, and it keeps 1.0.
            Assert.False(AssemblyHelper.SetFromString(readOnly, "3"));
            Assert.Equal(("C", 9, 3.0, 1.0), (text.AsString(), count.AsInteger(), length.AsDouble(), readOnly.AsDouble()));
        }

        [Fact]
        public void HasStorageValue_IsFalseForEmptyTextAndInvalidIds()
        {
            // An unset string and an empty string both count as having no value.
            Assert.False(RoomLinkExtensions.HasStorageValue(new Parameter("Text", StorageType.String)));
            Assert.False(RoomLinkExtensions.HasStorageValue(new Parameter("Text", "")));
            Assert.True(RoomLinkExtensions.HasStorageValue(new Parameter("Text", "A")));
            Assert.False(RoomLinkExtensions.HasStorageValue(new Parameter("Count", StorageType.Integer)));
            // An integer set to 0 still has a value; only an unset integer does not.
            Assert.True(RoomLinkExtensions.HasStorageValue(new Parameter("Count", 0)));
            // An invalid element id and storage type None both count as having no value.
            Assert.False(RoomLinkExtensions.HasStorageValue(new Parameter("Level", ElementId.InvalidElementId)));
            Assert.False(RoomLinkExtensions.HasStorageValue(new Parameter("None", StorageType.None)));
        }

        [Fact]
        public void RefreshParams_PutPlaceholdersFirstAndKeepTheSelectionByName()
        {
            var row = (ParameterBridgeItem)data.ParamModel.ParamBridgeCollection[0];
            // Empty lists leave a single placeholder in each list, and the source selection falls
            // to that placeholder.
            row.RefreshSourceParams(new List<SourceParamItem>());
            row.RefreshTargetParams(new List<TargetParamItem>());
            Assert.Equal(UiText.NoSourceParamsPlaceholder(), Assert.Single(row.SourceParams).Name);
            Assert.Equal(UiText.NoTargetParamsPlaceholder(), Assert.Single(row.TargetParams).Name);
            Assert.True(row.SelectedSourceParam.IsPlaceholder);

            // Duplicate names are merged and sorted. The None placeholder is put first and
            // selected.
            row.RefreshSourceParams(new List<SourceParamItem> { new SourceParamItem { Name = "B" }, new SourceParamItem { Name = "A" }, new SourceParamItem { Name = "A" } });
            Assert.Equal(new[] { UiText.NonePlaceholder(), "A", "B" }, row.SourceParams.Select(p => p.Name));
            Assert.Same(row.SourceParams[0], row.SelectedSourceParam);
            // Index 2 is B, after the None placeholder and A.
            row.SelectedSourceParam = row.SourceParams[2];
            // After the refresh, the selection is matched by name to the new B item.
            row.RefreshSourceParams(new List<SourceParamItem> { new SourceParamItem { Name = "B" }, new SourceParamItem { Name = "C" } });
            Assert.Same(row.SourceParams.Pick(p => p.Name, "B"), row.SelectedSourceParam);

            row.RefreshTargetParams(new List<TargetParamItem> { new TargetParamItem { Name = "Y" }, new TargetParamItem { Name = "X" } });
            row.SelectedTargetParam = row.TargetParams.Pick(p => p.Name, "Y");
            // When the target list is not empty it gets no None placeholder; it is sorted, and the
            // Y selection is kept by name.
            row.RefreshTargetParams(new List<TargetParamItem> { new TargetParamItem { Name = "Z" }, new TargetParamItem { Name = "Y" } });
            Assert.Equal(new[] { "Y", "Z" }, row.TargetParams.Select(p => p.Name));
            Assert.Equal("Y", row.SelectedTargetParam.Name);
        }

        [Fact]
        public void Bridges_RaiseTheNameOfThePropertyThatChanged_AndRequestNamesDiffer()
        {
            // The static `App.IsRefreshing` stays true through the whole loop and is cleared
            // afterwards so other tests see it off.
            App.IsRefreshing = true;
            var raised = new List<string>();
            var rows = new RvRoomLink.ViewModels.ObservableBase[] { new LinkBridgeItem(), new ContainerParameterBridge(), new ExpandingContainerBridge() };
            var changed = new List<string>();
            foreach (var row in rows)
            {
                row.PropertyChanged += (sender, args) => raised.Add(args.PropertyName);
                // This covers every writable property except those whose names end in Command or
                // Action.
                foreach (var property in row.GetType().GetProperties().Where(p => p.CanWrite && !p.Name.EndsWith("Command") && !p.Name.EndsWith("Action")))
                {
                    // Each new value differs from the current one: a bool is negated and an int
                    // flips between 0 and 1 via 1 minus the value. A `LinkItem` gets an empty
                    // `Phases` collection, and any other type gets a new default instance.
                    object value = property.PropertyType == typeof(bool) ? !(bool)property.GetValue(row)
                        : property.PropertyType == typeof(int) ? 1 - (int)property.GetValue(row)
                        : property.PropertyType == typeof(LinkItem) ? new LinkItem { Phases = new ObservableCollection<PhaseItem>() }
                        : System.Activator.CreateInstance(property.PropertyType);
                    // The list is cleared before each setter, so only the events raised by that
                    // one property are checked.
                    raised.Clear();
                    property.SetValue(row, value);
                    // On failure, the message names the type and the property.
                    Assert.True(raised.Contains(property.Name), row.GetType().Name + "." + property.Name);
                    changed.Add(property.Name);
                }
            }
            App.IsRefreshing = false;

            // This confirms that the loop reached and set the expansion type index property.
            Assert.Contains("SelectedExpansionTypeIndex", changed);
            // The three request names must be pairwise distinct.
            Assert.Equal(3, new[] { LabelSettings.ContainedElementsRequest, LabelSettings.ExtendContainersRequest, LabelSettings.RoomDataRequest }.Distinct().Count());
        }

        [Fact]
        public void GetSolidOrMeshVertices_TransformsTheSolidsBounds()
        {
            // The box spans 0..1, 0..2 and 0..3, and its transform moves it 10 along X.
            var bounds = new BoundingBoxXYZ(new XYZ(0, 0, 0), new XYZ(1, 2, 3)) { Transform = Transform.CreateTranslation(new XYZ(10, 0, 0)) };
            Element element = host.AddElement(new Element { Geometry = new GeometryElement(new GeometryObject[] { new Solid(6, bounds) }) });

            List<XYZ> points = RoomLinkExtensions.GetSolidOrMeshVertices(element);

            // The expected points are the min and max corners after the transform: (10, 0, 0) and
            // (11, 2, 3).
            Assert.Equal(new[] { (10.0, 0.0, 0.0), (11.0, 2.0, 3.0) }, points.Select(p => (p.X, p.Y, p.Z)));
        }
    }
}
