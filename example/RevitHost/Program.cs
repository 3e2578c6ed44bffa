// RevitHost: an example that plays Revit's part for the RvRoomLink add-in, on the Revit API stand-in in stubs/.
// It reads RvRoomLink.addin, loads the add-in and creates its IExternalApplication as Revit does, calls OnStartup,
// prints the ribbon it made, clicks each button on a small model, and calls OnShutdown.
// OnStartup builds WPF images for the ribbon, so everything after loading needs Windows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

namespace RevitHost
{
    internal static class Program
    {
        [STAThread]
        private static int Main()
        {
            // Read the manifest and load the add-in it names, as Revit does when it starts.
            string manifestPath = Path.Combine(AppContext.BaseDirectory, "RvRoomLink.addin");
            XElement addIn = XDocument.Load(manifestPath).Root.Element("AddIn");
            string assemblyPath = Path.Combine(Path.GetDirectoryName(manifestPath), addIn.Element("Assembly").Value);
            string className = addIn.Element("FullClassName").Value;
            Assembly addinAssembly = Assembly.LoadFrom(assemblyPath);
            if (!(addinAssembly.CreateInstance(className) is IExternalApplication application))
            {
                Console.WriteLine(className + " in " + assemblyPath + " is not an IExternalApplication.");
                return 1;
            }
            Console.WriteLine("Loaded " + Path.GetFileName(assemblyPath) + " and created " + className + " as IExternalApplication.");

            if (!OperatingSystem.IsWindows())
            {
                Console.WriteLine("Stopping here: OnStartup builds WPF images for the ribbon, and WPF runs on Windows only.");
                return 1;
            }

            // Start the add-in and show the ribbon it made.
            var uiControlledApplication = new UIControlledApplication();
            Result startup = application.OnStartup(uiControlledApplication);
            Console.WriteLine("OnStartup: " + startup);
            if (startup != Result.Succeeded)
                return 1;
            var buttons = new List<PushButton>();
            foreach (RibbonPanel panel in uiControlledApplication.GetRibbonPanels())
            {
                Console.WriteLine("Ribbon panel \"" + panel.Name + "\"");
                foreach (PushButton button in panel.GetItems().OfType<PushButton>())
                {
                    Console.WriteLine("  Button " + button.Name + ": text \"" + button.ItemText.Replace("\n", " ") + "\", class " + button.ClassName
                        + ", tool tip \"" + button.ToolTip + "\"");
                    buttons.Add(button);
                }
            }

            // Open a small model and click each button on it.
            var revit = new Application { VersionNumber = "2026" };
            Document document = OpenSampleModel(revit);
            var uiApplication = new UIApplication(revit, document);
            foreach (PushButton button in buttons)
            {
                TaskDialog.Shown.Clear();
                var command = (IExternalCommand)addinAssembly.CreateInstance(button.ClassName);
                string message = "";
                Result result = command.Execute(new ExternalCommandData { Application = uiApplication }, ref message, new ElementSet());
                Console.WriteLine("Clicked " + button.Name + ": " + result + (string.IsNullOrEmpty(message) ? "" : " (" + message + ")"));
                if (TaskDialog.Shown.Count == 0)
                    Console.WriteLine("  TaskDialog showed nothing.");
                foreach (var (title, text) in TaskDialog.Shown)
                    Console.WriteLine("  TaskDialog said \"" + title + "\": " + text);
            }

            Console.WriteLine("OnShutdown: " + application.OnShutdown(uiControlledApplication));
            return 0;
        }

        // A document with two phases, a level, two rooms and a piece of furniture.
        private static Document OpenSampleModel(Application revit)
        {
            Document document = revit.AddDocument(new Document("Sample", "/models/Sample.rvt"));
            document.AddPhase("Existing");
            Phase newConstruction = document.AddPhase("New Construction");
            Level level = document.AddElement(new Level { Name = "Level 0", ProjectElevation = 0 });
            AddRoom(document, "Office", new XYZ(0, 0, 0), new XYZ(20, 20, 10), level, newConstruction);
            AddRoom(document, "Kitchen", new XYZ(20, 0, 0), new XYZ(40, 20, 10), level, newConstruction);
            Element desk = document.AddElement(new FamilyInstance { Name = "Desk", Location = new LocationPoint(new XYZ(10, 10, 1)), CreatedPhaseId = newConstruction.Id });
            desk.Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Furniture);
            desk.AddParameter(new Parameter("Comments", StorageType.String));
            return document;
        }

        private static void AddRoom(Document document, string name, XYZ min, XYZ max, Level level, Phase phase)
        {
            Room room = document.AddElement(new Room { Name = name, Level = level, PhaseId = phase.Id, BoundingBox = new BoundingBoxXYZ { Min = min, Max = max } });
            room.Location = new LocationPoint((min + max) / 2.0);
            room.AddParameter(new Parameter("Name", name));
        }
    }
}
