/*
 * Pairs a Revit element with a double offset value.
 */
using Autodesk.Revit.DB;

namespace RevitLinkModels
{
    public class ElementOffset
    {
        public Element Element { get; set; }
        public double Offset { get; set; }

        public ElementOffset()
        {
        }
    }
}
