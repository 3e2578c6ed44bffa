// Stand-in for the Autodesk Revit 2026 API (RevitAPI.dll): element collector, element filters and a ray caster over element bounding boxes (host and linked documents).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public abstract class ElementFilter
    {
        public abstract bool PassesFilter(Element element);
    }
    public class ElementCategoryFilter : ElementFilter
    {
        public ElementCategoryFilter(BuiltInCategory category, bool inverted = false) : this(new ElementId(category), inverted) { }
        public ElementCategoryFilter(ElementId categoryId, bool inverted = false) { CategoryId = categoryId; Inverted = inverted; }
        public ElementId CategoryId { get; }
        public bool Inverted { get; }
        public override bool PassesFilter(Element element) => (element.Category?.Id == CategoryId) != Inverted;
    }
    public class ElementClassFilter : ElementFilter
    {
        public ElementClassFilter(Type type, bool inverted = false) { ElementClass = type; Inverted = inverted; }
        public Type ElementClass { get; }
        public bool Inverted { get; }
        public override bool PassesFilter(Element element) => ElementClass.IsInstanceOfType(element) != Inverted;
    }
    public class ElementIsElementTypeFilter : ElementFilter
    {
        public ElementIsElementTypeFilter(bool inverted = false) { Inverted = inverted; }
        public bool Inverted { get; }
        public override bool PassesFilter(Element element) => (element is ElementType) != Inverted;
    }
    public class LogicalOrFilter : ElementFilter
    {
        readonly List<ElementFilter> filters;
        public LogicalOrFilter(IList<ElementFilter> filters) { this.filters = filters.ToList(); }
        public override bool PassesFilter(Element element) => filters.Any(f => f.PassesFilter(element));
    }
    public class ElementPhaseStatusFilter : ElementFilter
    {
        readonly List<ElementOnPhaseStatus> statuses;
        public ElementPhaseStatusFilter(ElementId phaseId, ICollection<ElementOnPhaseStatus> phaseStatuses) { PhaseId = phaseId; statuses = phaseStatuses.ToList(); }
        public ElementId PhaseId { get; }
        public override bool PassesFilter(Element element) => statuses.Contains(element.GetPhaseStatus(PhaseId));
    }
    public class FilteredElementCollector : IEnumerable<Element>
    {
        readonly Document document;
        readonly List<ElementFilter> filters = new List<ElementFilter>();
        public FilteredElementCollector(Document document) { this.document = document ?? throw new ArgumentNullException(nameof(document)); }
        public FilteredElementCollector WherePasses(ElementFilter filter) { filters.Add(filter); return this; }
        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));
        public FilteredElementCollector OfCategoryId(ElementId categoryId) => WherePasses(new ElementCategoryFilter(categoryId));
        public FilteredElementCollector WhereElementIsNotElementType() => WherePasses(new ElementIsElementTypeFilter(true));
        public IList<Element> ToElements() => this.ToList();
        /// <summary>
        /// With no filter added, this stub yields every valid element of the document, unlike
        /// Revit, whose collector throws when it is iterated with no filter applied.
        /// </summary>
        public IEnumerator<Element> GetEnumerator() => document.AllElements.Where(e => e.IsValidObject && filters.All(f => f.PassesFilter(e))).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
    public class ReferenceIntersector
    {
        /// <summary>
        /// The target type is dropped in this stub, while Revit's intersector uses it.
        /// </summary>
        public ReferenceIntersector(ElementFilter filter, FindReferenceTarget targetType, View3D view3d) { Filter = filter; View = view3d; }
        public ElementFilter Filter { get; set; }
        public View3D View { get; }
        public bool FindReferencesInRevitLinks { get; set; }
        public IList<ReferenceWithContext> Find(XYZ origin, XYZ direction)
        {
            Document doc = View.Document;
            var hits = Search(doc, origin, direction, null);
            if (FindReferencesInRevitLinks)
                foreach (RevitLinkInstance link in doc.AllElements.OfType<RevitLinkInstance>())
                {
                    if (!(link.GetLinkDocument() is Document linkDoc)) continue;
                    Transform toLink = link.GetTotalTransform().Inverse;
                    hits.AddRange(Search(linkDoc, toLink.OfPoint(origin), toLink.OfVector(direction), link.Id));
                }
            return hits.OrderBy(h => h.Proximity).ToList();
        }
        List<ReferenceWithContext> Search(Document doc, XYZ origin, XYZ direction, ElementId linkId)
        {
            var hits = new List<ReferenceWithContext>();
            foreach (Element e in doc.AllElements)
            {
                if (!e.IsValidObject || e is ElementType || (Filter != null && !Filter.PassesFilter(e))) continue;
                // A hit comes from each element's bounding box, one per element, with the distance
                // to where the ray enters the box; Revit's intersector tests the element's actual
                // faces instead.
                if (!(e.get_BoundingBox(null) is BoundingBoxXYZ box) || !box.RayEntry(origin, direction, out double distance)) continue;
                hits.Add(new ReferenceWithContext(linkId == null ? new Reference(e.Id) : new Reference(linkId, e.Id), distance));
            }
            return hits;
        }
    }
}
