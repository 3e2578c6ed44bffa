/*
 * Extension helpers for Revit geometry and parameters: one grows a bounding box to cover a point,
 * and two write a source parameter into a target parameter, either by merging with the target's
 * current value or by replacing it. Both parameter paths first turn the source into text through
 * RoomLinkExtensions.FormatParameterValue.
 */
using Autodesk.Revit.DB;
using AppServices;

namespace DataFactory;

public static class ParameterExtensions
{
    extension(BoundingBoxXYZ box)
    {
        // Builds a new box and only reads the original. For example, box (0,0,0)-(1,1,1) with
        // point (2,-1,0.5) gives (0,-1,0)-(2,1,1).
        public BoundingBoxXYZ ExpandToInclude(XYZ point)
        {
            XYZ max = box.Max;
            XYZ min = box.Min;
            double minX = min.X, minY = min.Y, minZ = min.Z;
            double maxX = max.X, maxY = max.Y, maxZ = max.Z;
            if (point.X > maxX) maxX = point.X;
            if (point.Y > maxY) maxY = point.Y;
            if (point.Z > maxZ) maxZ = point.Z;
            if (point.X < minX) minX = point.X;
            if (point.Y < minY) minY = point.Y;
            if (point.Z < minZ) minZ = point.Z;

            var result = new BoundingBoxXYZ
            {
                Min = new XYZ(minX, minY, minZ),
                Max = new XYZ(maxX, maxY, maxZ)
            };

            return result;
        }
    }

    extension(Parameter target)
    {
        public bool AddParameterValue(Parameter source)
        {
            // Formatted with count 1 and without the display value, so the text can be parsed as a
            // plain number below.
            var sourceText = RoomLinkExtensions.FormatParameterValue(source, source, false, 1);
            int intValue;
            double doubleValue;
            switch (target.StorageType)
            {
                case StorageType.String:
                // Text and element id targets are joined as current text, separator, source text;
                // if AsString is null the target's value string is used instead.
                case StorageType.ElementId:
                    //Parameter Value
                    var currentText = target.AsString() ?? target.AsValueString();
                    return target.Set(currentText + UiText.CombinedValueSeparator() + sourceText);
                // If parsing fails, the guard sends the case to default and the method returns
                // false without changing the target.
                case StorageType.Integer when int.TryParse(sourceText, out intValue):
                    //Integer Value
                    var currentInt = target.AsInteger();
                    return target.Set(currentInt + intValue);
                case StorageType.Double when double.TryParse(sourceText, out doubleValue):
                    // The parsed number is converted using the source's unit type into Revit
                    // internal units, so it can be added to the internal value from AsDouble.
                    if (AssemblyHelper.HasUnitType(source))
                    {
                        doubleValue = UnitUtils.ConvertToInternalUnits(
                            doubleValue,
                            source.GetUnitTypeId());
                    }

                    //Double Value
                    var currentDouble = target.AsDouble();
                    return target.Set(currentDouble + doubleValue);
                default:
                    return false;
            }
        }

        // Replaces rather than adds; count and useDisplayValue only shape the formatted text, and
        // success comes from AssemblyHelper.SetFromString.
        public bool SetValueFromParameter(Parameter source, bool useDisplayValue, int count = 1)
        {
            var text = RoomLinkExtensions.FormatParameterValue(source, source, useDisplayValue, count);
            return AssemblyHelper.SetFromString(target, text);
        }
    }
}
