using Autodesk.Revit.DB;

namespace RevitLinkModels
{
    public class PointPlacement
    {
        public XYZ Point { get; set; }
        public double Rotation { get; set; }
        public bool IsFlipped { get; set; }
        public bool IsLocked { get; set; }
        public bool IsHidden { get; set; }
        public bool IsRequired { get; set; }
        public bool IsOptional { get; set; }
        public bool IsSelected { get; set; }
        public bool IsReversed { get; set; }
        public bool IsInverted { get; set; }

        public PointPlacement()
        {
        }
    }
}
