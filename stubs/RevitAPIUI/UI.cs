// Stand-in for the Autodesk Revit 2026 UI API (RevitAPIUI.dll): applications, documents, selection, ribbon, dialogs and external events for building and testing RvRoomLink without Revit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }
    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Retry = 4, Yes = 6, No = 7, Close = 8 }
    public enum ContextualHelpType { None = 0, Url, ContextId, ChmFile }
    public enum ExternalEventRequest { Accepted = 0, Pending, Denied, TimedOut }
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
        public event EventHandler<IdlingEventArgs> Idling;
        public int RaiseIdling() { Idling?.Invoke(this, new IdlingEventArgs()); return ExternalEvent.RunPending(this); }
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
        protected ButtonData(string name, string text, string assemblyName, string className) : base(name) { Text = text; AssemblyName = assemblyName; ClassName = className; }
        public string Text { get; set; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
    }
    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text, assemblyName, className) { }
    }
    public abstract class RibbonItem
    {
        ContextualHelp help;
        protected RibbonItem(string name) { Name = name; }
        public string Name { get; }
        public string ItemText { get; set; }
        public string ToolTip { get; set; }
        public void SetContextualHelp(ContextualHelp contextualHelp) => help = contextualHelp;
        public ContextualHelp GetContextualHelp() => help;
    }
    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data) : base(data.Name) { ItemText = data.Text; ToolTip = data.ToolTip; ClassName = data.ClassName; AssemblyName = data.AssemblyName; }
        public string ClassName { get; set; }
        public string AssemblyName { get; set; }
        public System.Windows.Media.ImageSource LargeImage { get; set; }
        public System.Windows.Media.ImageSource Image { get; set; }
    }
    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath) { HelpType = helpType; HelpPath = helpPath; }
        public ContextualHelpType HelpType { get; }
        public string HelpPath { get; set; }
    }
    public static class TaskDialog
    {
        public static List<(string Title, string Text)> Shown { get; } = new List<(string Title, string Text)>();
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
        readonly IExternalEventHandler handler;
        bool disposed;
        ExternalEvent(IExternalEventHandler handler) { this.handler = handler; }
        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler ?? throw new ArgumentNullException(nameof(handler)));
        public bool IsPending { get { lock (pending) return pending.Contains(this); } }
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
        public static int RunPending(UIApplication app)
        {
            ExternalEvent[] batch;
            lock (pending) batch = pending.ToArray();
            int ran = 0;
            foreach (ExternalEvent e in batch)
            {
                lock (pending) if (!pending.Remove(e)) continue;
                ran++;
                e.handler.Execute(app);
            }
            return ran;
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
        public bool RaiseWithoutDelay { get; private set; }
        public void SetRaiseWithoutDelay() => RaiseWithoutDelay = true;
    }
}
