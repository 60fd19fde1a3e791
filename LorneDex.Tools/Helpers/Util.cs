/*
 * Static geometry helpers for Revit values. Each comparison uses an absolute tolerance of 1e-9 by
 * default. Compare orders numbers, then points field by field, then lines by direction and offset.
 * There are also an arc builder, a perpendicularity test and a radians-to-degrees conversion.
 */
using Autodesk.Revit.DB;
using System;

namespace LorneDex.Tools.Helpers
{
    public class Util
    {
        public const double _eps = 1.0e-9;

        public static Arc CreateArc2dFromRadiusStartAndEndPoint(
            XYZ ps,
            XYZ pe,
            double radius)
        {
            var p = 0.5 * (ps + pe);
            var v = ps - pe;
            // The third arc point lies one radius from the chord midpoint, square to the chord in
            // the XY plane. For example, ps=(0,0,0), pe=(2,0,0) and radius 1 give v=(-2,0,0),
            // which rotates to (0,-1,0), so m=(1,-1,0).
            var m = p + Transform.CreateRotation(XYZ.BasisZ, Math.PI / 2).OfVector(v.Normalize().Multiply(radius));
            return Arc.Create(ps, pe, m);
        }

        public static bool IsZero(double a, double tolerance = _eps)
            => tolerance > Math.Abs(value: a);

        public static bool IsEqual(double a, double b, double tolerance = _eps)
            => IsZero(a: b - a, tolerance: tolerance);

        /// <summary>
        /// Return an integer result of comparing real numbers a and b
        /// using given tolerance.
        /// </summary>
        public static int Compare(double a, double b, double tolerance = _eps)
            => !IsEqual(a: a, b: b, tolerance: tolerance) ? a < b ? -1 : 1 : 0;

        public static int Compare(XYZ p, XYZ q, double tolerance = _eps)
        {
            var d = Compare(a: p.X, b: q.X, tolerance: tolerance);
            // Orders points by X first, then Y only on an X tie, then Z only on a Y tie. This
            // gives a lexicographic order within tolerance.
            if (d == 0 && (d = Compare(a: p.Y, b: q.Y, tolerance: tolerance)) == 0)
                d = Compare(a: p.Z, b: q.Z, tolerance: tolerance);

            return d;
        }

        public static bool IsPerpendicular(XYZ v, XYZ w)
        {
            double a = v.GetLength(), b = w.GetLength(),
              c = Math.Abs(value: v.DotProduct(w));

            // A zero-length vector is never perpendicular. The dot product is not normalised, so
            // the 1e-9 tolerance applies to its raw value.
            return _eps < a && _eps < b && _eps > c;
        }

        public static int Compare(Line a, Line b)
        {
            XYZ p1 = a.GetEndPoint(index: 0),
              p2 = a.GetEndPoint(index: 1),
              q1 = b.GetEndPoint(index: 0),
              q2 = b.GetEndPoint(index: 1),
              v = p2 - p1, w = q2 - q1;

            double phi_v = Math.Atan2(y: v.Y, x: v.X),
              phi_w = Math.Atan2(y: w.Y, x: w.X),
              d = Compare(a: phi_v, b: phi_w, tolerance: _eps);

            if (0 == d)
            {
                // For lines with the same XY angle, this signed offset of the line from the origin
                // orders parallel lines. Ties then fall back to the distances of the start points
                // and then the end points from the origin.
                double dx1 = (p2.X * p1.Y - p2.Y * p1.X) / v.GetLength(),
                  dx2 = (q2.X * q1.Y - q2.Y * q1.X) / w.GetLength();

                d = Compare(a: dx1, b: dx2, tolerance: _eps);

                if (0 == d)
                {
                    d = Compare(a: p1.GetLength(), b: q1.GetLength(), tolerance: _eps);

                    if (0 == d)
                        d = Compare(a: p2.GetLength(), b: q2.GetLength(), tolerance: _eps);
                }
            }

            return (int)d;
        }

        /// <summary>
        /// Convert the given angle in radians to degrees.
        /// </summary>
        public static double ConvertRadiansToDegrees(double radians)
        {
            // Multiplies by 180/π and rounds to two decimals, so π/4 gives 45.
            return Math.Round(57.295779513082320876798154814105 * radians,
              digits: 2);
        }
    }
}
