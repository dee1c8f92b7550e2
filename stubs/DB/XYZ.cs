// A plain stand-in for Revit's API (a CAD host that can't be had here), written from the calls in src/.
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>A point or vector; internal units are feet.</summary>
    public class XYZ
    {
        internal const double Tolerance = 1e-9;

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator -(XYZ a) => new XYZ(-a.X, -a.Y, -a.Z);
        public static XYZ operator *(XYZ a, double d) => new XYZ(a.X * d, a.Y * d, a.Z * d);
        public static XYZ operator *(double d, XYZ a) => a * d;
        public static XYZ operator /(XYZ a, double d) => new XYZ(a.X / d, a.Y / d, a.Z / d);

        public XYZ Add(XYZ source) => this + source;
        public XYZ Subtract(XYZ source) => this - source;
        public XYZ Multiply(double value) => this * value;
        public XYZ Negate() => -this;

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public bool IsZeroLength() => GetLength() <= Tolerance;

        /// <summary>The unit vector; a zero vector stays zero.</summary>
        public XYZ Normalize()
        {
            var length = GetLength();
            return length <= Tolerance ? Zero : this / length;
        }

        public double DotProduct(XYZ source) => X * source.X + Y * source.Y + Z * source.Z;

        public XYZ CrossProduct(XYZ source) => new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);

        public double DistanceTo(XYZ source) => (this - source).GetLength();

        /// <summary>The angle between the two vectors, from 0 to pi.</summary>
        public double AngleTo(XYZ source)
        {
            return Math.Atan2(CrossProduct(source).GetLength(), DotProduct(source));
        }

        public bool IsAlmostEqualTo(XYZ source) => IsAlmostEqualTo(source, Tolerance);

        internal bool IsAlmostEqualTo(XYZ source, double tolerance) => DistanceTo(source) <= tolerance;

        public override string ToString() => $"({X:0.######}, {Y:0.######}, {Z:0.######})";
    }
}
