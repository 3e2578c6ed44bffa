// Stand-in for the Autodesk Revit 2026 API (RevitAPI.dll): ids, enums, units, exceptions and attributes for building and testing RvRoomLink without Revit.
using System;
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class ElementId : IEquatable<ElementId>
    {
        public ElementId(long id) { Value = id; }
        public ElementId(BuiltInCategory category) : this((long)category) { }
        public long Value { get; }
        public static ElementId InvalidElementId => new ElementId(-1);
        public bool Equals(ElementId other) => other is not null && other.Value == Value;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
        internal static bool IsValid(ElementId id) => id is not null && id.Value != -1;
    }
    public enum BuiltInCategory
    {
        /// <summary>
        /// Only a handful of categories exist in this stub, while Revit's enum lists hundreds.
        /// </summary>
        INVALID = -1, OST_Rooms = -2000160, OST_MEPSpaces = -2003600, OST_Areas = -2003200, OST_Assemblies = -2000267, OST_Doors = -2000023,
        OST_Windows = -2000014, OST_Floors = -2000032, OST_Ceilings = -2000038, OST_Roofs = -2000035, OST_Walls = -2000011,
        OST_GenericModel = -2000151, OST_Furniture = -2000080, OST_MechanicalEquipment = -2001140
    }
    public enum BuiltInParameter
    {
        VIEW_PHASE = -1012101, VIEW_PHASE_FILTER = -1012102, WALL_BASE_OFFSET = -1001108,
        ROOM_PHASE_ID = -1012112, LEVEL_ROOM_COMPUTATION_HEIGHT = -1006939
    }
    public enum StorageType { None = 0, Integer = 1, Double = 2, String = 3, ElementId = 4 }
    public enum CategoryType { Model = 1 }
    public enum ElementOnPhaseStatus { None = 0, Past = 1, Existing = 2, Demolished = 3, New = 4, Future = 5, Temporary = 6 }
    public enum PhaseStatusPresentation { DontShow = 0, ShowByCategory = 1 }
    public enum ViewFamily { Invalid = 0, ThreeDimensional }
    public enum WallKind { Basic = 0, Curtain = 1 }
    public enum FindReferenceTarget { Element = 0 }
    public enum TransactionStatus { Uninitialized = 0, Started = 1, RolledBack = 2, Committed = 3 }
    public class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId(string typeId) { TypeId = typeId ?? ""; }
        public string TypeId { get; }
        public bool Empty() => TypeId.Length == 0;
        public bool Equals(ForgeTypeId other) => other is not null && other.TypeId == TypeId;
        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);
        public override int GetHashCode() => TypeId.GetHashCode();
        public override string ToString() => TypeId;
        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
    }
    public static class UnitTypeId
    {
        static ForgeTypeId U(string n) => new ForgeTypeId("autodesk.unit.unit:" + n + "-1.0.1");
        public static ForgeTypeId Millimeters => U("millimeters");
        public static ForgeTypeId Meters => U("meters");
        public static ForgeTypeId Feet => U("feet");
        public static ForgeTypeId SquareMeters => U("squareMeters");
        public static ForgeTypeId SquareFeet => U("squareFeet");
    }
    public static class UnitUtils
    {
        /// <summary>
        /// Only these five units are known here: any other ForgeTypeId makes both conversions throw
        /// and IsUnit return false, whereas Revit's UnitUtils handles every unit it defines.
        /// </summary>
        static readonly Dictionary<ForgeTypeId, double> perFoot = new Dictionary<ForgeTypeId, double>
        {
            [UnitTypeId.Millimeters] = 304.8, [UnitTypeId.Meters] = 0.3048, [UnitTypeId.Feet] = 1, [UnitTypeId.SquareMeters] = 0.09290304, [UnitTypeId.SquareFeet] = 1
        };
        static double Factor(ForgeTypeId unit) => unit is not null && perFoot.TryGetValue(unit, out double f) ? f
            : throw new Autodesk.Revit.Exceptions.ArgumentException("Not a unit this stand-in knows: " + unit);
        public static bool IsUnit(ForgeTypeId unit) => unit is not null && perFoot.ContainsKey(unit);
        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value / Factor(unitTypeId);
        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value * Factor(unitTypeId);
    }
}
namespace Autodesk.Revit.DB.Structure
{
    /// <summary>
    /// This enum has no members in this stub, unlike Revit's, which has values such as
    /// NonStructural.
    /// </summary>
    public enum StructuralType { }
}
namespace Autodesk.Revit.Exceptions
{
    public class ApplicationException : System.ApplicationException
    {
        public ApplicationException(string message) : base(message) { }
    }
    public class InvalidOperationException : ApplicationException
    {
        public InvalidOperationException(string message) : base(message) { }
    }
    public class InternalException : ApplicationException
    {
        public InternalException(string message) : base(message) { }
    }
    public class ArgumentException : ApplicationException
    {
        public ArgumentException(string message) : base(message) { }
    }
}
namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual = 1 }
    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; }
    }
}
