// Stand-in for the Autodesk Revit 2026 API (RevitAPI.dll): points, transforms, boxes, curves, geometry objects, locations and references (internal units are feet).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ() { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static XYZ Zero => new XYZ();
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);
        public double this[int i] => i == 0 ? X : i == 1 ? Y : i == 2 ? Z : throw new ArgumentOutOfRangeException(nameof(i));
        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator -(XYZ a) => new XYZ(-a.X, -a.Y, -a.Z);
        public static XYZ operator *(XYZ a, double s) => new XYZ(a.X * s, a.Y * s, a.Z * s);
        public static XYZ operator /(XYZ a, double s) => new XYZ(a.X / s, a.Y / s, a.Z / s);
        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public XYZ Normalize() { double l = GetLength(); return l < 1e-12 ? new XYZ() : this / l; }
        public double DotProduct(XYZ v) => X * v.X + Y * v.Y + Z * v.Z;
        public XYZ CrossProduct(XYZ v) => new XYZ(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public double DistanceTo(XYZ p) => (this - p).GetLength();
        public bool IsAlmostEqualTo(XYZ v) => IsAlmostEqualTo(v, 1e-9);
        public bool IsAlmostEqualTo(XYZ v, double tolerance) => v is not null && DistanceTo(v) <= tolerance;
    }
    public class UV
    {
        /// <summary>
        /// Both coordinates are discarded and there are no U or V properties, unlike Revit's UV,
        /// which stores the two values.
        /// </summary>
        public UV(double u, double v) { }
    }
    public class Transform
    {
        Transform() { }
        public Transform(Transform source) { Origin = source.Origin; BasisX = source.BasisX; BasisY = source.BasisY; BasisZ = source.BasisZ; }
        public XYZ Origin { get; set; } = XYZ.Zero;
        public XYZ BasisX { get; set; } = XYZ.BasisX;
        public XYZ BasisY { get; set; } = XYZ.BasisY;
        public XYZ BasisZ { get; set; } = XYZ.BasisZ;
        public static Transform Identity => new Transform();
        public static Transform CreateTranslation(XYZ vector) => new Transform { Origin = vector };
        public XYZ OfVector(XYZ v) => BasisX * v.X + BasisY * v.Y + BasisZ * v.Z;
        public XYZ OfPoint(XYZ p) => Origin + OfVector(p);
        public Transform Multiply(Transform right) => new Transform { Origin = OfPoint(right.Origin), BasisX = OfVector(right.BasisX), BasisY = OfVector(right.BasisY), BasisZ = OfVector(right.BasisZ) };
        public static Transform operator *(Transform left, Transform right) => left.Multiply(right);
        public double Determinant => BasisX.DotProduct(BasisY.CrossProduct(BasisZ));
        public bool IsIdentity => Origin.IsAlmostEqualTo(XYZ.Zero) && BasisX.IsAlmostEqualTo(XYZ.BasisX) && BasisY.IsAlmostEqualTo(XYZ.BasisY) && BasisZ.IsAlmostEqualTo(XYZ.BasisZ);
        public Transform Inverse
        {
            get
            {
                double d = Determinant;
                if (Math.Abs(d) < 1e-12) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transform is not invertible.");
                XYZ a = BasisX, b = BasisY, c = BasisZ;
                XYZ r0 = b.CrossProduct(c) / d, r1 = c.CrossProduct(a) / d, r2 = a.CrossProduct(b) / d;
                var t = new Transform { BasisX = new XYZ(r0.X, r1.X, r2.X), BasisY = new XYZ(r0.Y, r1.Y, r2.Y), BasisZ = new XYZ(r0.Z, r1.Z, r2.Z) };
                t.Origin = -t.OfVector(Origin);
                return t;
            }
        }
    }
    public class BoundingBoxXYZ
    {
        public BoundingBoxXYZ() { }
        public BoundingBoxXYZ(XYZ min, XYZ max) { Min = min; Max = max; }
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
        public Transform Transform { get; set; } = Transform.Identity;
        internal bool Contains(XYZ point)
        {
            XYZ p = (Transform ?? Transform.Identity).Inverse.OfPoint(point);
            for (int i = 0; i < 3; i++) if (p[i] < Min[i] - 1e-9 || p[i] > Max[i] + 1e-9) return false;
            return true;
        }
        internal bool RayEntry(XYZ origin, XYZ direction, out double distance)
        {
            distance = 0;
            var inv = (Transform ?? Transform.Identity).Inverse;
            XYZ o = inv.OfPoint(origin), d = inv.OfVector(direction.Normalize());
            double lo = double.NegativeInfinity, hi = double.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12) { if (o[i] < Min[i] || o[i] > Max[i]) return false; continue; }
                double t1 = (Min[i] - o[i]) / d[i], t2 = (Max[i] - o[i]) / d[i];
                lo = Math.Max(lo, Math.Min(t1, t2)); hi = Math.Min(hi, Math.Max(t1, t2));
            }
            if (hi < lo || hi < 0) return false;
            distance = Math.Max(lo, 0);
            return true;
        }
    }
    public abstract class GeometryObject
    {
        internal virtual GeometryObject TransformedBy(Transform t) => this;
    }
    public abstract class Curve : GeometryObject
    {
        public abstract bool IsBound { get; }
        public abstract XYZ Evaluate(double parameter, bool normalized);
        public abstract Transform ComputeDerivatives(double parameter, bool normalized);
    }
    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        readonly List<GeometryObject> objects;
        /// <summary>
        /// Revit has no public way to build a GeometryElement, but this stub lets one be made
        /// directly from any list of objects.
        /// </summary>
        public GeometryElement(IEnumerable<GeometryObject> objects = null) { this.objects = objects?.ToList() ?? new List<GeometryObject>(); }
        public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        internal override GeometryObject TransformedBy(Transform t) => new GeometryElement(objects.Select(o => o.TransformedBy(t)));
    }
    public class GeometryInstance : GeometryObject
    {
        readonly GeometryElement symbol;
        public GeometryInstance(GeometryElement symbolGeometry, Transform transform) { symbol = symbolGeometry; Transform = transform ?? Transform.Identity; }
        public Transform Transform { get; }
        public GeometryElement GetSymbolGeometry() => symbol;
        public GeometryElement GetInstanceGeometry() => (GeometryElement)symbol.TransformedBy(Transform);
        internal override GeometryObject TransformedBy(Transform t) => new GeometryInstance(symbol, t * Transform);
    }
    public class Solid : GeometryObject
    {
        readonly BoundingBoxXYZ box;
        /// <summary>
        /// Volume and box are stored exactly as given and are not derived from faces, unlike Revit,
        /// whose Solid has no such constructor and computes its volume.
        /// </summary>
        public Solid(double volume, BoundingBoxXYZ boundingBox) { Volume = volume; box = boundingBox; }
        public double Volume { get; }
        public BoundingBoxXYZ GetBoundingBox() => box;
        internal override GeometryObject TransformedBy(Transform t) => new Solid(Volume, box == null ? null : new BoundingBoxXYZ(box.Min, box.Max) { Transform = t * (box.Transform ?? Transform.Identity) });
    }
    public class Mesh : GeometryObject
    {
        /// <summary>
        /// Revit gives no public constructor for Mesh, but here the vertex list is supplied
        /// directly.
        /// </summary>
        public Mesh(IList<XYZ> vertices) { Vertices = vertices?.ToList() ?? new List<XYZ>(); }
        public IList<XYZ> Vertices { get; }
        internal override GeometryObject TransformedBy(Transform t) => new Mesh(Vertices.Select(t.OfPoint).ToList());
    }
    public abstract class Face : GeometryObject
    {
        public abstract XYZ Evaluate(UV parameters);
    }
    /// <summary>
    /// This class is empty, so it has none of the detail level, view or reference settings of
    /// Revit's Options.
    /// </summary>
    public class Options
    {
    }
    public class Reference
    {
        public Reference(ElementId elementId, ElementId linkedElementId = null) { ElementId = elementId; LinkedElementId = linkedElementId ?? ElementId.InvalidElementId; }
        public ElementId ElementId { get; }
        public ElementId LinkedElementId { get; }
        public GeometryObject GeometryObject { get; set; }
    }
    public class ReferenceWithContext
    {
        readonly Reference reference;
        public ReferenceWithContext(Reference reference, double proximity) { this.reference = reference; Proximity = proximity; }
        public Reference GetReference() => reference;
        public double Proximity { get; }
    }
    public abstract class Location { }
    public class LocationPoint : Location
    {
        public LocationPoint(XYZ point) { Point = point; }
        public XYZ Point { get; set; }
    }
    public class LocationCurve : Location
    {
        public Curve Curve { get; set; }
    }
}
