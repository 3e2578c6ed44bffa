/*
 * Test helpers that reset the add-in's static state. They build small Revit models and drive the
 * add-in's commands and private steps. NewApplication clears App.Context, the request handler, the
 * document cache, the current data and the record of shown task dialogs. Every test starts from
 * it, and because this state is static, test parallelization is turned off for the assembly. The
 * model builders add the phases, levels, rooms and furniture the tests pick by name. Click,
 * RefreshDocData and CallPrivate run the add-in's code as the tool would, and Choose and Pick set
 * row selections by display name.
 */
using System;
using System.Linq;
using System.Reflection;
using AddinCore;
using AppServices;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using RequestHandlers;
using RevitLinkModels;
using RvRoomLink;
using RvRoomLink.DataModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RvRoomLink.Tests
{
    /// <summary>
    /// Builds small models on the Revit stand-in and sets the add-in up as Revit, OnStartup and the commands do.
    /// </summary>
    internal static class Harness
    {
        public static Application NewApplication()
        {
            Assembly assembly = typeof(App).Assembly;
            App.Context = new AddinContext(AssemblyHelper.GetAddinId(assembly), assembly.GetName().Name, assembly.GetName().Version,
                UiText.ProductName(), UiText.CompanyName(), UiText.HelpUrl());
            App.ExternalRequests = new ExternalRequestHandler();
            App.DocCache.Clear();
            App.CurrentDoc = null;
            TaskDialog.Shown.Clear();
            return new Application();
        }

        public static Document NewDocument(Application application, string title)
        {
            // Every document gets the two phases that the tests pick by name, plus a 3D view
            // family type. Its path is derived from the title: "Host" gives "/models/Host.rvt".
            Document document = application.AddDocument(new Document(title, "/models/" + title + ".rvt"));
            document.AddPhase("Existing");
            document.AddPhase("New Construction");
            document.AddElement(new ViewFamilyType { Name = "3D View", ViewFamily = ViewFamily.ThreeDimensional });
            return document;
        }

        public static Phase Phase(this Document document, string name) => document.Phases.First(p => p.Name == name);

        public static Level AddLevel(this Document document, double elevation) =>
            document.AddElement(new Level { Name = "Level " + elevation, ProjectElevation = elevation });

        public static Room AddRoom(this Document document, string name, XYZ min, XYZ max, Level level, string phaseName = "New Construction")
        {
            // The room's point location is the centre of its box: min (0,0,0) and max (20,20,10)
            // give (10,10,5).
            Room room = document.AddElement(new Room { Name = name, Level = level, PhaseId = document.Phase(phaseName).Id, BoundingBox = new BoundingBoxXYZ { Min = min, Max = max } });
            room.Location = new LocationPoint((min + max) / 2.0);
            room.AddParameter(new Parameter("Name", name));
            return room;
        }

        public static Element AddFurniture(this Document document, string name, XYZ point, string phaseName = "New Construction")
        {
            // Furniture has a phase through CreatedPhaseId rather than PhaseId. It gets an empty
            // string Comments parameter for the mapping to write into.
            Element element = document.AddElement(new FamilyInstance { Name = name, Location = new LocationPoint(point), CreatedPhaseId = document.Phase(phaseName).Id });
            element.Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Furniture);
            element.AddParameter(new Parameter("Comments", StorageType.String));
            return element;
        }

        // a tool's button as Revit clicks it: the command sets the context, then the licence server is asked
        public static Result Click(IExternalCommand command, Application application, Document document)
        {
            string message = null;
            return command.Execute(new ExternalCommandData { Application = new UIApplication(application, document) }, ref message, new ElementSet());
        }

        // what App.OpenLinkWindow and the other Open methods do before they show the window
        public static DocData RefreshDocData(ModeKind mode)
        {
            CallPrivate(typeof(App), "RefreshDocData", mode);
            return App.CurrentDoc;
        }

        public static object CallPrivate(Type type, string name, params object[] arguments)
        {
            // The method is matched by name, by argument count and by argument types, and a null
            // argument matches any parameter type. Single throws if no method or more than one
            // method matches.
            MethodInfo method = type.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static)
                .Single(m => m.Name == name && m.GetParameters().Length == arguments.Length
                    && m.GetParameters().Zip(arguments).All(p => p.Second == null || p.First.ParameterType.IsInstanceOfType(p.Second)));
            try
            {
                return method.Invoke(null, arguments);
            }
            catch (TargetInvocationException exception)
            {
                // Unwrapping the reflection wrapper lets a test see the invoked method's own
                // exception type.
                throw exception.InnerException;
            }
        }

        // what a user picks in a row's lists
        public static void Choose(this BaseLinkBridge row, string link, string phase)
        {
            // Selections are found by name in the row's own lists, so a row must offer that name
            // or Pick throws.
            row.SelectedLink = row.Links.Pick(l => l.Name, link);
            row.SelectedPhase = row.Phases.Pick(p => p.Name, phase);
        }

        public static void Choose(this BaseParameterBridge row, string source, string target, string targetPhase)
        {
            row.SelectedSourceParam = row.SourceParams.Pick(p => p.Name, source);
            row.SelectedTargetParam = row.TargetParams.Pick(p => p.Name, target);
            row.SelectedTargetPhase = row.TargetPhases.Pick(p => p.Name, targetPhase);
        }

        /// <summary>
        /// First throws InvalidOperationException when no item has the wanted name; among duplicate
        /// names the first one wins.
        /// </summary>
        public static T Pick<T>(this System.Collections.Generic.IEnumerable<T> items, Func<T, string> name, string wanted) => items.First(i => name(i) == wanted);
    }
}
