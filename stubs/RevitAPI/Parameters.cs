// Stand-in for the Autodesk Revit 2026 API (RevitAPI.dll): parameters holding a typed value (doubles in internal units, feet) with an optional display unit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
namespace Autodesk.Revit.DB
{
    public class Definition
    {
        public Definition(string name) { Name = name; }
        public string Name { get; set; }
    }
    public class Parameter
    {
        string text; int integer; double number; ElementId id = ElementId.InvalidElementId;
        /// <summary>
        /// Revit has no public Parameter constructor, but here a parameter is built directly
        /// together with its value.
        /// </summary>
        public Parameter(string name, StorageType storageType, object value = null, bool isReadOnly = false, ForgeTypeId unitTypeId = null)
        {
            Definition = new Definition(name); StorageType = storageType; IsReadOnly = isReadOnly; UnitTypeId = unitTypeId;
            if (value == null) return;
            HasValue = true;
            switch (storageType)
            {
                case StorageType.String: text = Convert.ToString(value, CultureInfo.InvariantCulture); break;
                case StorageType.Integer: integer = Convert.ToInt32(value, CultureInfo.InvariantCulture); break;
                case StorageType.Double: number = Convert.ToDouble(value, CultureInfo.InvariantCulture); break;
                case StorageType.ElementId: id = (ElementId)value; break;
                default: HasValue = false; break;
            }
        }
        public Parameter(string name, string value) : this(name, StorageType.String, value) { }
        public Parameter(string name, int value) : this(name, StorageType.Integer, value) { }
        public Parameter(string name, double value, ForgeTypeId unitTypeId = null) : this(name, StorageType.Double, value, false, unitTypeId) { }
        public Parameter(string name, ElementId value) : this(name, StorageType.ElementId, value) { }
        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public bool IsReadOnly { get; set; }
        public bool HasValue { get; private set; }
        public ForgeTypeId UnitTypeId { get; set; }
        public Element Element { get; internal set; }
        public ForgeTypeId GetUnitTypeId() => StorageType == StorageType.Double && UnitTypeId is not null && !UnitTypeId.Empty() ? UnitTypeId
            : throw new Autodesk.Revit.Exceptions.InvalidOperationException("The parameter '" + Definition.Name + "' does not have a unit.");
        public string AsString() => StorageType == StorageType.String && HasValue ? text : null;
        public int AsInteger() => StorageType == StorageType.Integer ? integer : 0;
        public double AsDouble() => StorageType == StorageType.Double ? number : 0;
        public ElementId AsElementId() => StorageType == StorageType.ElementId ? id : ElementId.InvalidElementId;
        public string AsValueString()
        {
            if (!HasValue) return null;
            switch (StorageType)
            {
                case StorageType.String: return text;
                case StorageType.Integer: return integer.ToString(CultureInfo.CurrentCulture);
                case StorageType.Double:
                    double v = UnitTypeId is not null && UnitUtils.IsUnit(UnitTypeId) ? UnitUtils.ConvertFromInternalUnits(number, UnitTypeId) : number;
                    // Returns the bare number rounded to six places in the current culture with no
                    // unit symbol, whereas Revit formats the value using the document's unit
                    // settings and symbols.
                    return Math.Round(v, 6).ToString(CultureInfo.CurrentCulture);
                case StorageType.ElementId:
                    if (id == ElementId.InvalidElementId) return "";
                    return Element?.Document?.GetElement(id)?.Name ?? id.ToString();
                default: return null;
            }
        }
        /// <summary>
        /// Values can be set here without an open transaction, unlike Revit, which throws when the
        /// model is changed outside one.
        /// </summary>
        bool CanSet(StorageType type) => !IsReadOnly && StorageType == type;
        public bool Set(string value) { if (!CanSet(StorageType.String)) return false; text = value; HasValue = true; return true; }
        public bool Set(int value) { if (!CanSet(StorageType.Integer)) return false; integer = value; HasValue = true; return true; }
        public bool Set(double value) { if (!CanSet(StorageType.Double)) return false; number = value; HasValue = true; return true; }
        public bool Set(ElementId value) { if (!CanSet(StorageType.ElementId) || value is null) return false; id = value; HasValue = true; return true; }
    }
    public class ParameterSet : IEnumerable<Parameter>
    {
        readonly List<Parameter> items;
        public ParameterSet(IEnumerable<Parameter> parameters = null) { items = new List<Parameter>(parameters ?? Array.Empty<Parameter>()); }
        public IEnumerator<Parameter> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
