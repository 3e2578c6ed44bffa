using Autodesk.Revit.DB;

namespace RevitHelpers
{
    public static class ElementIdConverter
    {
        // Revit 2026 ids are long; the add-in keeps them as int
        public static int ToInt(ElementId id)
        {
            return (int)id.Value;
        }
    }
}
