/*
 * Creates an isometric 3D view set to a given phase, with a new phase filter that shows new and
 * existing elements by category and hides temporary and demolished ones. The view and filter are
 * new document elements, so the call needs an open transaction.
 */
using Autodesk.Revit.DB;

namespace DataFactory;

public static class PhaseViewExtensions
{
    extension(Document doc)
    {
        public View3D CreatePhasedView3D(ElementId phaseId, out PhaseFilter phaseFilter)
        {
            phaseFilter = null;
            View3D view3D = null;
            ElementId typeElemId = RoomLinkExtensions.FindViewFamilyTypeId(doc);
            view3D = View3D.CreateIsometric(doc, typeElemId);

            Parameter phaseParameter = view3D.get_Parameter(BuiltInParameter.VIEW_PHASE);

            // On either read-only check the method returns null with phaseFilter still null,
            // though the view made above stays in the document.
            if (phaseParameter.IsReadOnly)
            {
                return null;
            }
            
            Parameter ppfParameter = view3D.get_Parameter(BuiltInParameter.VIEW_PHASE_FILTER);
            if (ppfParameter.IsReadOnly)
            {
                return null;
            }
            phaseParameter.Set(phaseId);

            // The name comes from the current tick count, so repeated calls get different filter
            // names.
            phaseFilter = PhaseFilter.Create(doc, System.DateTime.Now.Ticks.ToString());
            phaseFilter.SetPhaseStatusPresentation(ElementOnPhaseStatus.New,
                PhaseStatusPresentation.ShowByCategory);
            phaseFilter.SetPhaseStatusPresentation(ElementOnPhaseStatus.Existing, PhaseStatusPresentation.ShowByCategory);
            phaseFilter.SetPhaseStatusPresentation(ElementOnPhaseStatus.Temporary, PhaseStatusPresentation.DontShow);
            phaseFilter.SetPhaseStatusPresentation(ElementOnPhaseStatus.Demolished, PhaseStatusPresentation.DontShow);
            ppfParameter.Set(phaseFilter.Id);

            return view3D;
        }
    }
}
