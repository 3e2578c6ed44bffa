/*
 * Checks each job of the add-in end to end on small built models. Every test starts with
 * Harness.NewApplication and a host document, and clicks a command so that App.Context holds the
 * active document. It then lets RefreshDocData build the rows for a mode and picks row values by
 * name. Runs call the private Run methods of BridgeExtensions directly with sources from
 * BuildLinkSources, so no request is raised and no window opens. Assertions read the written
 * parameters, the returned ResultItems and the static cache.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AddinCore;
using AppServices;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using DataFactory;
using RevitLinkModels;
using RvRoomLink.DataModels;
using RvUtils.DataModels;
using Xunit;

namespace RvRoomLink.Tests
{
    /// <summary>
    /// One test per job, through the add-in's code as the program joins it (GAPS.md section 9).
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void Start_ManifestNamesTheApplicationAndTheButtonsNameTheCommands()
        {
            // The manifest is read from the test output directory, so it must be copied beside the
            // test binaries.
            XElement addIn = XDocument.Load(Path.Combine(System.AppContext.BaseDirectory, "RvRoomLink.addin")).Root.Element("AddIn");
            System.Reflection.Assembly assembly = typeof(App).Assembly;

            Assert.Equal(assembly.GetName().Name + ".dll", addIn.Element("Assembly").Value);
            // Creating the class named in the manifest proves that name resolves in the assembly
            // and implements IExternalApplication.
            Assert.IsAssignableFrom<IExternalApplication>(assembly.CreateInstance(addIn.Element("FullClassName").Value));
            Assert.Equal(addIn.Element("AddInId").Value, AssemblyHelper.GetAddinId(assembly));
            foreach (string className in new[] { UiText.FirstButtonClass(), UiText.SecondButtonClass(), UiText.ThirdButtonClass() })
                Assert.IsAssignableFrom<IExternalCommand>(assembly.CreateInstance(className));
        }

        [Fact]
        public void Gate_OtherRevitVersionFails_AndTheRefusedLicenceOpensNoTool()
        {
            Application application = Harness.NewApplication();
            Document host = Harness.NewDocument(application, "Host");
            var commands = new IExternalCommand[] { new EntryCommand(), new GetContainedElementData(), new ExtendContainersToBounds() };

            // With this version number each of the three commands fails before the licence step:
            // three mismatch dialogs are shown and the status stays NotChecked.
            application.VersionNumber = "2025";
            Assert.All(commands, command => Assert.Equal(Result.Failed, Harness.Click(command, application, host)));
            Assert.Equal(3, TaskDialog.Shown.Count(shown => shown.Title == UiText.VersionMismatchTitle() && shown.Text == UiText.VersionMismatchMessage()));
            Assert.Equal(LicCheckResult.NotChecked, App.Context.LicenseStatus);

            application.VersionNumber = "2026";
            // With "2026" the version check passes and each command returns Succeeded. The licence
            // answers Refused, so the context knows the active document but no DocData is created
            // or cached.
            Assert.All(commands, command => Assert.Equal(Result.Succeeded, Harness.Click(command, application, host)));
            Assert.Equal(LicCheckResult.Refused, App.Context.LicenseStatus);
            Assert.Same(host, App.Context.ActiveDocument);
            Assert.Null(App.CurrentDoc);
            Assert.Empty(App.DocCache);
        }

        [Fact]
        public void RoomDataToElements_ElementsTakeTheValueOfTheLinkedRoomThatHoldsThem()
        {
            Application application = Harness.NewApplication();
            Document host = Harness.NewDocument(application, "Host");
            Document link = Harness.NewDocument(application, "Arch");
            Level level = link.AddLevel(0);
            link.AddRoom("Office", new XYZ(0, 0, 0), new XYZ(20, 20, 10), level);
            link.AddRoom("Kitchen", new XYZ(20, 0, 0), new XYZ(40, 20, 10), level);
            // The link is moved 100 along x. Office (0..20) and Kitchen (20..40) therefore cover
            // 100..120 and 120..140 in host coordinates.
            host.AddLink(link, Transform.CreateTranslation(new XYZ(100, 0, 0)));
            // Desk at x 110 falls in Office and stove at 130 in Kitchen. Bench at 10 lies in no
            // linked room, so it gets WpfData.DefaultVal.
            Element desk = host.AddFurniture("Desk", new XYZ(110, 10, 1));
            Element stove = host.AddFurniture("Stove", new XYZ(130, 10, 1));
            Element bench = host.AddFurniture("Bench", new XYZ(10, 10, 1));
            Harness.Click(new EntryCommand(), application, host);

            DocData data = Harness.RefreshDocData(ModeKind.First);
            // New document data starts with exactly one link row and one parameter row, so Single
            // is used.
            var linkRow = (LinkBridgeItem)data.LinkModel.LinkBridgeCollection.Single();
            linkRow.Choose("Arch", "New Construction");
            var row = (ParameterBridgeItem)data.ParamModel.ParamBridgeCollection.Single();
            row.SelectedCat = row.CatCollection.Pick(c => c.Name, "Furniture");
            row.Choose("Name", "Comments", "New Construction");

            List<LinkTransformContext> sources = RoomLinkExtensions.BuildLinkSources(host, data.LinkModel.LinkBridgeCollection.ToList());
            List<ElementId> elementIds = RoomLinkExtensions.CollectElementIds(row);
            var results = (List<ResultItem>)Harness.CallPrivate(typeof(BridgeExtensions), "RunRoomDataBridge", row, elementIds, false, sources);

            Assert.Equal("Office", desk.LookupParameter("Comments").AsString());
            Assert.Equal("Kitchen", stove.LookupParameter("Comments").AsString());
            Assert.Equal(WpfDefault(), bench.LookupParameter("Comments").AsString());
            // Only the two elements that found a room are reported, compared as sorted id values.
            Assert.Equal(new[] { ElementIdValue(desk), ElementIdValue(stove) }, results.Select(r => r.Id).OrderBy(id => id));
            Assert.All(results, r => Assert.Equal(UiText.ValueWritten() + "Comments" + UiText.QuoteEnd(), r.Result));
        }

        [Fact]
        public void ContainedElementsToRooms_RoomsTakeTheFirstValueThenTheOthersCombined()
        {
            Application application = Harness.NewApplication();
            Document host = Harness.NewDocument(application, "Host");
            Document link = Harness.NewDocument(application, "Furniture");
            Level level = host.AddLevel(0);
            Room office = host.AddRoom("Office", new XYZ(0, 0, 0), new XYZ(20, 20, 10), level);
            Room kitchen = host.AddRoom("Kitchen", new XYZ(20, 0, 0), new XYZ(40, 20, 10), level);
            office.AddParameter(new Parameter("Equipment", "Old"));
            kitchen.AddParameter(new Parameter("Equipment", StorageType.String));
            // Link offset 10 along x. The marks land in host coordinates as S1 at 30 (Kitchen),
            // the lamp at 5, D1 at 10 and D2 at 15 (all Office).
            host.AddLink(link, Transform.CreateTranslation(new XYZ(10, 0, 0)));
            // the office's first element, a lamp, has no mark
            foreach (var (mark, x) in new[] { ("S1", 20.0), ((string)null, -5.0), ("D1", 0.0), ("D2", 5.0) })
            {
                Element furniture = link.AddFurniture(mark ?? "Lamp", new XYZ(x, 10, 1));
                if (mark != null) furniture.AddParameter(new Parameter("Mark", mark));
            }
            Harness.Click(new GetContainedElementData(), application, host);

            DocData data = Harness.RefreshDocData(ModeKind.Second);
            var elementRow = (ElementLinkBridge)data.LinkedElementsViewModel.LinkBridgeCollection.Single();
            elementRow.Choose("Furniture", "New Construction");
            elementRow.SelectedCat = elementRow.CatCollection.Pick(c => c.Name, "Furniture");
            var row = (ContainerParameterBridge)data.ContainerParamViewModel.ParamBridgeCollection.Single();
            row.SelectedContainerTypeIndex = row.ContainerTypes.IndexOf(ContainerType.Room);
            row.Choose("Mark", "Equipment", "New Construction");

            List<BaseLinkBridge> linkBridges = data.LinkedElementsViewModel.LinkBridgeCollection.ToList();
            List<LinkTransformContext> sources = RoomLinkExtensions.BuildLinkSources(host, linkBridges);
            List<ElementId> roomIds = RoomLinkExtensions.CollectElementIds(row);
            object byRoom = Harness.CallPrivate(typeof(BridgeExtensions), "GetFilteredElementByDoc", row, linkBridges, sources);
            var results = (List<ResultItem>)Harness.CallPrivate(typeof(BridgeExtensions), "RunContainerBridge", row, roomIds, byRoom, sources);

            // Office's old "Old" value is replaced. The lamp without a Mark adds nothing, so D1
            // comes first and D2 is joined with the separator. Kitchen holds only S1.
            Assert.Equal("D1" + UiText.CombinedValueSeparator() + "D2", office.LookupParameter("Equipment").AsString());
            Assert.Equal("S1", kitchen.LookupParameter("Equipment").AsString());
            // Two rooms received a value, so two results carry the written message.
            Assert.Equal(2, results.Count(r => r.Result == UiText.ValueWritten() + "Equipment" + UiText.QuoteEnd()));
        }

        /// <summary>
        /// Cases for a room from 0 to 8 with LimitOffset 8. Up reaches the upper floor's underside
        /// at 10 and keeps base 0. Down keeps limit 8 and drops the base to the lower floor's top
        /// at -0.5. UpAndDown does both.
        /// </summary>
        [Theory]
        [InlineData(ExpandDirection.Up, 10.0, 0.0)]
        [InlineData(ExpandDirection.Down, 8.0, -0.5)]
        [InlineData(ExpandDirection.UpAndDown, 10.0, -0.5)]
        public void ExtendRooms_LimitAndBaseOffsetsMeetTheLinkedFloors(ExpandDirection direction, double limitOffset, double baseOffset)
        {
            Application application = Harness.NewApplication();
            Document host = Harness.NewDocument(application, "Host");
            Document link = Harness.NewDocument(application, "Structure");
            Level level = host.AddLevel(0);
            Room room = host.AddRoom("Office", new XYZ(0, 0, 0), new XYZ(20, 20, 8), level);
            room.LimitOffset = 8;
            host.AddLink(link, Transform.CreateTranslation(new XYZ(10, 0, 0)));
            link.AddElement(new Floor { BoundingBox = new BoundingBoxXYZ { Min = new XYZ(-20, -10, 10), Max = new XYZ(20, 30, 11) } });
            link.AddElement(new Floor { BoundingBox = new BoundingBoxXYZ { Min = new XYZ(-20, -10, -1), Max = new XYZ(20, 30, -0.5) } });
            // The ceiling at 9 is not a floor, and the row selects only Floors, so it must not
            // stop the room at 9.
            link.AddElement(new Ceiling { BoundingBox = new BoundingBoxXYZ { Min = new XYZ(-20, -10, 9), Max = new XYZ(20, 30, 9.1) } });
            Harness.Click(new ExtendContainersToBounds(), application, host);

            DocData data = Harness.RefreshDocData(ModeKind.Third);
            var boundingRow = (BoundingElementBridge)data.BoundingElementsViewModel.LinkBridgeCollection.Single();
            boundingRow.Choose("Structure", "New Construction");
            boundingRow.SelectedCat = boundingRow.CatCollection.Pick(c => c.Name, "Floors");
            var row = (ExpandingContainerBridge)data.ExpandingContainerViewModel.ParamBridgeCollection.Single();
            row.SelectedContainerTypeIndex = row.ContainerTypes.IndexOf(ContainerType.Room);
            row.SelectedExpansionTypeIndex = row.ExpansionTypes.IndexOf(direction);
            row.SelectedTargetPhase = row.TargetPhases.Pick(p => p.Name, "New Construction");

            List<LinkTransformContext> sources = RoomLinkExtensions.BuildLinkSources(host, data.BoundingElementsViewModel.LinkBridgeCollection.ToList());
            List<ElementId> roomIds = RoomLinkExtensions.CollectElementIds(row);
            var results = (List<ResultItem>)Harness.CallPrivate(typeof(BridgeExtensions), "RunExpandingBridge", row, roomIds, sources);

            Assert.Equal(limitOffset, room.LimitOffset, 6);
            Assert.Equal(baseOffset, room.BaseOffset, 6);
            Assert.Equal(UiText.ExtendedResult(), Assert.Single(results).Result);
            // After the run the host holds no View3D.
            Assert.Empty(new FilteredElementCollector(host).OfClass(typeof(View3D)));
        }

        [Fact]
        public void SaveAndOpen_RowsComeBackWithTheirSelections_AndAnotherToolsFileIsRefused()
        {
            Application application = Harness.NewApplication();
            Document host = Harness.NewDocument(application, "Host");
            host.AddFurniture("Desk", new XYZ(0, 0, 0));
            Harness.Click(new EntryCommand(), application, host);
            DocData data = Harness.RefreshDocData(ModeKind.First);
            var linkRow = (LinkBridgeItem)data.LinkModel.LinkBridgeCollection.Single();
            linkRow.Choose("Host", "Existing");
            var row = (ParameterBridgeItem)data.ParamModel.ParamBridgeCollection.Single();
            row.SelectedCat = row.CatCollection.Pick(c => c.Name, "Furniture");
            row.SelectedTargetParam = row.TargetParams.Pick(p => p.Name, "Comments");
            row.OverwriteVals = false;
            string file = Path.GetTempFileName();

            data.Save(file);
            // IsRefreshing is held true around the loads, as OpenFileButton_Click does.
            App.IsRefreshing = true;
            DocData loaded = DocData.Load(file);
            // Changing only the AppName text makes the file belong to another tool, and Load must
            // refuse it with null.
            File.WriteAllText(file, File.ReadAllText(file).Replace("<AppName>" + UiText.ProductName(), "<AppName>OtherTool"));
            DocData other = DocData.Load(file);
            // A file with the right AppName but nothing else must also load as null.
            File.WriteAllText(file, "<Mapping><AppName>" + UiText.ProductName() + "</AppName></Mapping>");
            DocData noRoot = DocData.Load(file);
            App.IsRefreshing = false;
            File.Delete(file);

            var loadedLink = (LinkBridgeItem)loaded.LinkModel.LinkBridgeCollection.Single();
            var loadedRow = (ParameterBridgeItem)loaded.ParamModel.ParamBridgeCollection.Single();
            Assert.Equal(("Host", "Existing"), (loadedLink.SelectedLink.Name, loadedLink.SelectedPhase.Name));
            // Selections come back by name, and OverwriteVals keeps its false value.
            Assert.Equal(("Furniture", "Comments", false), (loadedRow.SelectedCat.Name, loadedRow.SelectedTargetParam.Name, loadedRow.OverwriteVals));
            Assert.Null(other);
            Assert.Null(noRoot);
        }

        [Fact]
        public void Rows_EachAddAddsARow_AndDuplicateInsertsACopyAfterItsRow()
        {
            Application application = Harness.NewApplication();
            Document host = Harness.NewDocument(application, "Host");
            Harness.Click(new EntryCommand(), application, host);
            DocData data = Harness.RefreshDocData(ModeKind.First);
            // Each mode's refresh fills its own models in the same DocData, so all six models
            // start with one row.
            Harness.RefreshDocData(ModeKind.Second);
            Harness.RefreshDocData(ModeKind.Third);

            data.LinkModel.AddLink();
            data.ParamModel.AddParam();
            data.LinkedElementsViewModel.AddElementLink();
            data.ContainerParamViewModel.AddContainer();
            data.BoundingElementsViewModel.AddBoundingElement();
            data.ExpandingContainerViewModel.AddExpandingContainer();
            Assert.All(new[] { data.LinkModel.LinkBridgeCollection.Count, data.LinkedElementsViewModel.LinkBridgeCollection.Count, data.BoundingElementsViewModel.LinkBridgeCollection.Count,
                data.ParamModel.ParamBridgeCollection.Count, data.ContainerParamViewModel.ParamBridgeCollection.Count, data.ExpandingContainerViewModel.ParamBridgeCollection.Count },
                count => Assert.Equal(2, count));

            var reported = new List<int>();
            // IndexChanged is replaced with a recorder to capture the index each duplicate
            // reports.
            data.LinkModel.IndexChanged = reported.Add;
            data.ExpandingContainerViewModel.IndexChanged = reported.Add;
            var linkRow = (LinkBridgeItem)data.LinkModel.LinkBridgeCollection[0];
            linkRow.Choose("Host", "Existing");
            linkRow.SelectedContainerTypeIndex = 1;
            var expandingRow = (ExpandingContainerBridge)data.ExpandingContainerViewModel.ParamBridgeCollection[0];
            expandingRow.SelectedExpansionTypeIndex = 2;
            expandingRow.SelectedTargetPhase = expandingRow.TargetPhases.Pick(p => p.Name, "Existing");

            linkRow.DuplicateCommand.Execute(linkRow);
            expandingRow.DuplicateCommand.Execute(expandingRow);

            var linkCopy = (LinkBridgeItem)data.LinkModel.LinkBridgeCollection[1];
            var expandingCopy = (ExpandingContainerBridge)data.ExpandingContainerViewModel.ParamBridgeCollection[1];
            // Duplicating row 0 in each model reports index 1: the copy sits directly after its
            // source row.
            Assert.Equal(new[] { 1, 1 }, reported);
            Assert.Equal(3, data.LinkModel.LinkBridgeCollection.Count);
            // The copy is a new object carrying the source row's link, phase and container index.
            Assert.NotSame(linkRow, linkCopy);
            Assert.Equal(("Host", "Existing", 1), (linkCopy.SelectedLink.Name, linkCopy.SelectedPhase.Name, linkCopy.SelectedContainerTypeIndex));
            Assert.Equal((2, "Existing"), (expandingCopy.SelectedExpansionTypeIndex, expandingCopy.SelectedTargetPhase.Name));
        }

        [Fact]
        public void StartupNotice_IsVerifiedOnlyOnceConfirmed()
        {
            string configHome = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string previous = System.Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // AssemblyHelper's verified keys are kept under XDG_CONFIG_HOME, so an empty random
            // directory makes the key start unverified. The finally block restores the variable
            // and deletes the directory.
            System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            try
            {
                string key = UiText.StartupNoticeKey();
                Assert.False(AssemblyHelper.IsVerified(key));
                AssemblyHelper.SetVerified(key);
                Assert.True(AssemblyHelper.IsVerified(key));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
                if (Directory.Exists(configHome)) Directory.Delete(configHome, true);
            }
        }

        [Fact]
        public void DocumentRows_AreKeptPerDocument_AndDroppedWhenTheDocumentCloses()
        {
            Application application = Harness.NewApplication();
            Document first = Harness.NewDocument(application, "First");
            Document second = Harness.NewDocument(application, "Second");
            Harness.Click(new EntryCommand(), application, first);
            DocData firstData = Harness.RefreshDocData(ModeKind.First);
            firstData.ParamModel.AddParam();

            // A second refresh for the same document returns the same object, so the added row
            // survives.
            Assert.Same(firstData, Harness.RefreshDocData(ModeKind.First));
            Assert.Equal(2, firstData.ParamModel.ParamBridgeCollection.Count);
            Harness.Click(new EntryCommand(), application, second);
            DocData secondData = Harness.RefreshDocData(ModeKind.First);
            Assert.NotSame(firstData, secondData);
            Assert.Single(secondData.ParamModel.ParamBridgeCollection);

            Document unsaved = Harness.NewDocument(application, "Project1"), otherUnsaved = Harness.NewDocument(application, "Project2");
            // Both unsaved documents have an empty PathName, yet they must get separate data, so
            // the cache key has to tell them apart.
            unsaved.PathName = otherUnsaved.PathName = "";
            Harness.Click(new EntryCommand(), application, unsaved);
            DocData unsavedData = Harness.RefreshDocData(ModeKind.First);
            Harness.Click(new EntryCommand(), application, otherUnsaved);
            Assert.NotSame(unsavedData, Harness.RefreshDocData(ModeKind.First));

            // OnDocumentClosing is a private instance handler, so it is invoked by reflection on a
            // new App.
            typeof(App).GetMethod("OnDocumentClosing", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(new App(), new object[] { application, new DocumentClosingEventArgs(first) });
            // Closing a document drops only its own entry; the other document's data stays cached
            // under its path.
            Assert.False(App.DocCache.ContainsKey(first.PathName));
            Assert.Same(secondData, App.DocCache[second.PathName]);
        }

        /// <summary>
        /// The value that elements in no room receive.
        /// </summary>
        private static string WpfDefault() => RvRoomLink.ViewModels.WpfData.DefaultVal;

        /// <summary>
        /// Converts an element id to int so it can be compared with ResultItem.Id.
        /// </summary>
        private static int ElementIdValue(Element element) => RevitHelpers.ElementIdConverter.ToInt(element.Id);
    }
}
