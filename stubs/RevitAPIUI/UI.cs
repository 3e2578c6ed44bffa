// Stand-in for the Autodesk Revit 2026 UI API (RevitAPIUI.dll): applications, documents, selection, ribbon, dialogs and external events for building and testing RvRoomLink without Revit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0 }
    public enum TaskDialogResult { Ok = 1 }
    public enum ContextualHelpType { Url }
    public enum ExternalEventRequest { Accepted = 0, Pending, Denied }
    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }
    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }
    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }
    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }
    public class UIApplication
    {
        public UIApplication(Application application, Document activeDocument = null)
        {
            Application = application;
            if (activeDocument != null) { application?.AddDocument(activeDocument); ActiveUIDocument = new UIDocument(activeDocument); }
        }
        public Application Application { get; }
        public UIDocument ActiveUIDocument { get; set; }
    }
    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; Selection = new global::Autodesk.Revit.UI.Selection.Selection(document); }
        public Document Document { get; }
        public global::Autodesk.Revit.UI.Selection.Selection Selection { get; }
    }
    public class UIControlledApplication
    {
        readonly List<RibbonPanel> panels = new List<RibbonPanel>();
        public UIControlledApplication() : this(new ControlledApplication()) { }
        public UIControlledApplication(ControlledApplication controlledApplication) { ControlledApplication = controlledApplication; }
        public ControlledApplication ControlledApplication { get; }
        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            if (panels.Any(p => p.Name == panelName)) throw new Autodesk.Revit.Exceptions.ArgumentException("Panel '" + panelName + "' already exists.");
            var panel = new RibbonPanel(panelName);
            panels.Add(panel);
            return panel;
        }
        public List<RibbonPanel> GetRibbonPanels() => panels.ToList();
    }
    public class RibbonPanel
    {
        readonly List<RibbonItem> items = new List<RibbonItem>();
        public RibbonPanel(string name) { Name = name; }
        public string Name { get; }
        public RibbonItem AddItem(RibbonItemData itemData)
        {
            if (items.Any(i => i.Name == itemData.Name)) throw new Autodesk.Revit.Exceptions.ArgumentException("Item '" + itemData.Name + "' already exists in panel '" + Name + "'.");
            // Only push buttons can be added here, whereas Revit also accepts other item data such
            // as pulldown and split buttons.
            RibbonItem item = itemData is PushButtonData b ? new PushButton(b) : throw new Autodesk.Revit.Exceptions.ArgumentException("Only PushButtonData is supported.");
            items.Add(item);
            return item;
        }
        public IList<RibbonItem> GetItems() => items.ToList();
    }
    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name) { Name = name; }
        public string Name { get; }
        public string ToolTip { get; set; }
    }
    public abstract class ButtonData : RibbonItemData
    {
        /// <summary>
        /// The assemblyName argument is ignored and not kept, unlike Revit's ButtonData, which
        /// stores it as AssemblyName.
        /// </summary>
        protected ButtonData(string name, string text, string assemblyName, string className) : base(name) { Text = text; ClassName = className; }
        public string Text { get; set; }
        public string ClassName { get; set; }
    }
    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text, assemblyName, className) { }
    }
    public abstract class RibbonItem
    {
        protected RibbonItem(string name) { Name = name; }
        public string Name { get; }
        public string ItemText { get; set; }
        public string ToolTip { get; set; }
        /// <summary>
        /// This method does nothing, unlike Revit, which attaches the help so that it opens when
        /// the user presses F1 over the button.
        /// </summary>
        public void SetContextualHelp(ContextualHelp contextualHelp) { }
    }
    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data) : base(data.Name) { ItemText = data.Text; ToolTip = data.ToolTip; ClassName = data.ClassName; }
        public string ClassName { get; set; }
        public System.Windows.Media.ImageSource LargeImage { get; set; }
        public System.Windows.Media.ImageSource Image { get; set; }
    }
    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath) { }
    }
    public static class TaskDialog
    {
        public static List<(string Title, string Text)> Shown { get; } = new List<(string Title, string Text)>();
        /// <summary>
        /// Prints the text and records it in Shown, then returns Ok at once without showing a
        /// dialog, whereas Revit shows a modal dialog and waits for the user.
        /// </summary>
        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            Console.Out.WriteLine(title + ": " + mainInstruction);
            lock (Shown) Shown.Add((title, mainInstruction));
            return TaskDialogResult.Ok;
        }
    }
    public class ExternalEvent : IDisposable
    {
        static readonly List<ExternalEvent> pending = new List<ExternalEvent>();
        bool disposed;
        /// <summary>
        /// The handler is dropped, so raising the event never runs its Execute, unlike Revit, which
        /// calls it when Revit is next idle.
        /// </summary>
        ExternalEvent(IExternalEventHandler handler) { }
        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler ?? throw new ArgumentNullException(nameof(handler)));
        public ExternalEventRequest Raise()
        {
            if (disposed) return ExternalEventRequest.Denied;
            lock (pending)
            {
                if (pending.Contains(this)) return ExternalEventRequest.Pending;
                pending.Add(this);
            }
            return ExternalEventRequest.Accepted;
        }
        public void Dispose() { disposed = true; lock (pending) pending.Remove(this); }
    }
}
namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        static readonly ConditionalWeakTable<Document, List<ElementId>> selected = new ConditionalWeakTable<Document, List<ElementId>>();
        readonly Document document;
        internal Selection(Document document) { this.document = document; }
        public ICollection<ElementId> GetElementIds()
        {
            if (document == null || !selected.TryGetValue(document, out List<ElementId> ids)) return new List<ElementId>();
            lock (ids) return ids.Where(id => document.GetElement(id) != null).ToList();
        }
        public void SetElementIds(ICollection<ElementId> elementIds)
        {
            List<ElementId> ids = selected.GetValue(document, d => new List<ElementId>());
            lock (ids) { ids.Clear(); ids.AddRange(elementIds ?? new List<ElementId>()); }
        }
    }
}
namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs
    {
    }
}
