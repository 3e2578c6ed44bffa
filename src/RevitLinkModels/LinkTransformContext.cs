/*
 * Plain settable holder that groups a Revit document with its link id, host flag, phases,
 * transform, bounding category, container type and element ids; it has no logic or validation.
 */
using System.Collections.Generic;

namespace RevitLinkModels
{
    public class LinkTransformContext
    {
        public Autodesk.Revit.DB.ElementId LinkId { get; set; }
        public Autodesk.Revit.DB.Document Document { get; set; }
        public bool IsHostDocument { get; set; }
        public List<Autodesk.Revit.DB.Phase> Phases { get; set; }
        public Autodesk.Revit.DB.Transform Transform { get; set; }
        public Autodesk.Revit.DB.ElementId BoundingCategoryId { get; set; }
        public RvRoomLink.DataModels.ContainerType ContainerType { get; set; }
        public List<Autodesk.Revit.DB.ElementId> ElementIds { get; set; }
    }
}
