/*
 * Plain holder of placement options: an XYZ offset, a tolerance, a point-guessing flag, six
 * directional nudge flags and a point-on-level flag.
 */
using Autodesk.Revit.DB;

namespace RevitLinkModels
{
    public class PointPlacement
    {
        public XYZ Offset { get; set; }
        public double Tolerance { get; set; }
        public bool GuessPoints { get; set; }
        public bool NudgeUp { get; set; }
        public bool NudgeDown { get; set; }
        public bool NudgeFront { get; set; }
        public bool NudgeBack { get; set; }
        public bool NudgeLeft { get; set; }
        public bool NudgeRight { get; set; }
        public bool UsePointOnLevel { get; set; }

        public PointPlacement()
        {
        }
    }
}
