// Stand-in for the Autodesk Revit 2026 API (RevitAPI.dll): the in-memory document (elements, categories, phases, links), element and document sets, the application and its events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Revit's Document has no public constructor and no AddElement, AddPhase or AddLink; in this
    /// stub a model is built in memory through them.
    /// </summary>
    public class Document
    {
        static readonly (BuiltInCategory, string)[] builtInCategories =
        {
            (BuiltInCategory.OST_Rooms, "Rooms"), (BuiltInCategory.OST_MEPSpaces, "Spaces"), (BuiltInCategory.OST_Areas, "Areas"),
            (BuiltInCategory.OST_Assemblies, "Assemblies"), (BuiltInCategory.OST_Doors, "Doors"), (BuiltInCategory.OST_Windows, "Windows"),
            (BuiltInCategory.OST_Floors, "Floors"), (BuiltInCategory.OST_Ceilings, "Ceilings"), (BuiltInCategory.OST_Roofs, "Roofs"),
            (BuiltInCategory.OST_Walls, "Walls"), (BuiltInCategory.OST_GenericModel, "Generic Models"), (BuiltInCategory.OST_Furniture, "Furniture"),
            (BuiltInCategory.OST_MechanicalEquipment, "Mechanical Equipment")
        };
        readonly SortedDictionary<long, Element> elements = new SortedDictionary<long, Element>();
        long nextId = 1000;
        public Document(string title, string pathName = "", bool isLinked = false)
        {
            Title = title; PathName = pathName ?? ""; IsLinked = isLinked;
            foreach (var (id, name) in builtInCategories) Settings.Categories.Add(new Category(id, name));
        }
        public string Title { get; set; }
        public string PathName { get; set; }
        public bool IsLinked { get; set; }
        public bool IsValidObject { get; set; } = true;
        public Autodesk.Revit.ApplicationServices.Application Application { get; set; }
        public Settings Settings { get; } = new Settings();
        public PhaseArray Phases { get; } = new PhaseArray();
        internal IEnumerable<Element> AllElements => elements.Values.ToList();
        public T AddElement<T>(T element) where T : Element
        {
            if (element.Id is null || element.Id == ElementId.InvalidElementId) element.Id = new ElementId(nextId);
            if (elements.TryGetValue(element.Id.Value, out Element other) && other != element)
                throw new System.ArgumentException("Element id " + element.Id + " is already used in " + Title + ".");
            nextId = Math.Max(nextId, element.Id.Value + 1);
            elements[element.Id.Value] = element;
            element.Document = this; element.IsValidObject = true;
            if (element.Category == null && element.DefaultCategory != BuiltInCategory.INVALID) element.Category = Settings.Categories.get_Item(element.DefaultCategory);
            if (element is Phase phase) Phases.Append(phase);
            return element;
        }
        public Phase AddPhase(string name) => AddElement(new Phase { Name = name });
        public RevitLinkInstance AddLink(Document linkDocument, Transform transform = null, bool loaded = true)
        {
            var type = AddElement(new RevitLinkType { Name = linkDocument.Title, Loaded = loaded });
            linkDocument.IsLinked = true;
            Application?.AddDocument(linkDocument);
            return AddElement(new RevitLinkInstance { Name = linkDocument.Title, TypeId = type.Id, LinkDocument = linkDocument, Transform = transform ?? Transform.Identity });
        }
        public Element GetElement(ElementId id) => id is not null && elements.TryGetValue(id.Value, out Element e) ? e : null;
        /// <summary>
        /// This stub removes only the ids given, skips unknown ones and needs no open transaction,
        /// while Revit's Delete also removes dependent elements and throws when no transaction is
        /// open.
        /// </summary>
        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            var deleted = new List<ElementId>();
            foreach (ElementId id in elementIds)
            {
                if (!(GetElement(id) is Element e)) continue;
                elements.Remove(id.Value);
                e.IsValidObject = false;
                if (e is Phase phase) Phases.Remove(phase);
                deleted.Add(id);
            }
            return deleted;
        }
        T AtPoint<T>(XYZ point, Phase phase) where T : SpatialElement
        {
            phase ??= Phases.Size > 0 ? Phases.get_Item(Phases.Size - 1) : null;
            // A point counts as inside when it lies in the element's bounding box for the phase,
            // or for the last phase when none is given; Revit tests the room's actual volume
            // instead.
            return elements.Values.OfType<T>().FirstOrDefault(s => phase != null && s.PhaseId == phase.Id && s.get_BoundingBox(null) is BoundingBoxXYZ box && box.Contains(point));
        }
        public Room GetRoomAtPoint(XYZ point, Phase phase) => AtPoint<Room>(point, phase);
        public Space GetSpaceAtPoint(XYZ point, Phase phase) => AtPoint<Space>(point, phase);
        public override string ToString() => Title;
    }
    public class Settings
    {
        public Categories Categories { get; } = new Categories();
    }
    public class Categories : IEnumerable<Category>
    {
        readonly List<Category> items = new List<Category>();
        public int Size => items.Count;
        public Category Add(Category category) { items.RemoveAll(c => c.Id == category.Id); items.Add(category); return category; }
        public Category get_Item(BuiltInCategory category) => items.FirstOrDefault(c => c.Id == new ElementId(category));
        public IEnumerator<Category> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
    public class PhaseArray : IEnumerable<Phase>
    {
        readonly List<Phase> items = new List<Phase>();
        public int Size => items.Count;
        public Phase get_Item(int index) => items[index];
        public void Append(Phase phase) { if (!items.Contains(phase)) items.Add(phase); }
        internal void Remove(Phase phase) => items.Remove(phase);
        internal int IndexOf(ElementId phaseId) => ElementId.IsValid(phaseId) ? items.FindIndex(p => p.Id == phaseId) : -1;
        public IEnumerator<Phase> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
    /// <summary>
    /// This stub's set has no Insert, so it stays empty, unlike Revit's ElementSet, which can be
    /// filled.
    /// </summary>
    public class ElementSet : IEnumerable<Element>
    {
        readonly List<Element> items = new List<Element>();
        public IEnumerator<Element> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
    public class DocumentSet : IEnumerable<Document>
    {
        readonly List<Document> items = new List<Document>();
        public bool Insert(Document document) { if (items.Contains(document)) return false; items.Add(document); return true; }
        public IEnumerator<Document> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
namespace Autodesk.Revit.DB.Events
{
    public class DocumentClosingEventArgs : EventArgs
    {
        public DocumentClosingEventArgs(Autodesk.Revit.DB.Document document) { Document = document; }
        public Autodesk.Revit.DB.Document Document { get; }
    }
}
namespace Autodesk.Revit.ApplicationServices
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Events;
    public class Application
    {
        public string VersionNumber { get; set; } = "2026";
        public DocumentSet Documents { get; } = new DocumentSet();
        public Document AddDocument(Document document) { document.Application = this; Documents.Insert(document); return document; }
    }
    public class ControlledApplication
    {
        /// <summary>
        /// Nothing in this stub raises DocumentClosing, while Revit raises it before a document
        /// closes.
        /// </summary>
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;
    }
}
