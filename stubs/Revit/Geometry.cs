// Stand-in for Revit's geometry API (Autodesk.Revit.DB): points, vectors, transforms, lines and
// arcs computed for real, with the SetComparisonResult meanings that Revit documents.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        internal const double Tolerance = 1.0e-9;

        public XYZ() : this(0, 0, 0) { }

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public XYZ Add(XYZ source) => new XYZ(X + source.X, Y + source.Y, Z + source.Z);
        public XYZ Subtract(XYZ source) => new XYZ(X - source.X, Y - source.Y, Z - source.Z);
        public XYZ Multiply(double value) => new XYZ(X * value, Y * value, Z * value);
        public XYZ Negate() => Multiply(-1);
        public double DotProduct(XYZ source) => X * source.X + Y * source.Y + Z * source.Z;

        public XYZ CrossProduct(XYZ source) =>
            new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);

        public double GetLength() => Math.Sqrt(DotProduct(this));
        public double DistanceTo(XYZ source) => Subtract(source).GetLength();
        public bool IsZeroLength() => GetLength() < Tolerance;
        public XYZ Normalize() => IsZeroLength() ? Zero : Multiply(1 / GetLength());
        public bool IsAlmostEqualTo(XYZ source) => IsAlmostEqualTo(source, 1.0e-9);
        public bool IsAlmostEqualTo(XYZ source, double tolerance) => DistanceTo(source) <= tolerance;

        /// <summary>
        /// Unsigned angle between the two vectors, from 0 to π.
        /// </summary>
        public double AngleTo(XYZ source)
        {
            double cos = Normalize().DotProduct(source.Normalize());
            return Math.Acos(Math.Max(-1, Math.Min(1, cos)));
        }

        public static XYZ operator +(XYZ a, XYZ b) => a.Add(b);
        public static XYZ operator -(XYZ a, XYZ b) => a.Subtract(b);
        public static XYZ operator -(XYZ a) => a.Negate();
        public static XYZ operator *(double value, XYZ a) => a.Multiply(value);
        public static XYZ operator *(XYZ a, double value) => a.Multiply(value);
        public static XYZ operator /(XYZ a, double value) => a.Multiply(1 / value);

        public override string ToString() => $"({X:0.######}, {Y:0.######}, {Z:0.######})";
    }

    public class Transform
    {
        // Columns of the rotation part, then the translation.
        public XYZ BasisX { get; private set; } = XYZ.BasisX;
        public XYZ BasisY { get; private set; } = XYZ.BasisY;
        public XYZ BasisZ { get; private set; } = XYZ.BasisZ;
        public XYZ Origin { get; private set; } = XYZ.Zero;

        public static Transform Identity => new Transform();

        /// <summary>
        /// Right-handed rotation about the axis through the origin (Rodrigues' formula).
        /// </summary>
        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);

        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            XYZ k = axis.Normalize();
            Func<XYZ, XYZ> rotate = v => v.Multiply(Math.Cos(angle))
                .Add(k.CrossProduct(v).Multiply(Math.Sin(angle)))
                .Add(k.Multiply(k.DotProduct(v) * (1 - Math.Cos(angle))));
            var transform = new Transform { BasisX = rotate(XYZ.BasisX), BasisY = rotate(XYZ.BasisY), BasisZ = rotate(XYZ.BasisZ) };
            transform.Origin = origin - transform.OfVector(origin);
            return transform;
        }

        public static Transform CreateTranslation(XYZ vector) => new Transform { Origin = vector };

        public XYZ OfVector(XYZ v) => BasisX.Multiply(v.X).Add(BasisY.Multiply(v.Y)).Add(BasisZ.Multiply(v.Z));
        public XYZ OfPoint(XYZ p) => OfVector(p).Add(Origin);
    }

    public class Plane
    {
        private Plane(XYZ normal, XYZ origin)
        {
            Normal = normal.Normalize();
            Origin = origin;
            XVec = Math.Abs(Normal.Z) > 0.999 ? XYZ.BasisX : XYZ.BasisZ.CrossProduct(Normal).Normalize();
            YVec = Normal.CrossProduct(XVec);
        }

        public XYZ Normal { get; }
        public XYZ Origin { get; }
        public XYZ XVec { get; }
        public XYZ YVec { get; }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) => new Plane(normal, origin);
    }

    public enum SetComparisonResult
    {
        LeftEmpty = 2,
        RightEmpty = 4,
        BothEmpty = 8,
        Subset = 16,
        Superset = 32,
        Overlap = 64,
        Disjoint = 128,
        Equal = 256
    }

    public class IntersectionResult
    {
        public XYZ XYZPoint { get; internal set; }
        public double Distance { get; internal set; }
    }

    public class IntersectionResultArray : IEnumerable
    {
        private readonly List<IntersectionResult> _items = new List<IntersectionResult>();

        public int Size => _items.Count;
        public void Append(IntersectionResult item) => _items.Add(item);
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public abstract class GeometryObject
    {
    }

    public abstract class Curve : GeometryObject
    {
        internal const double PointTolerance = 1.0e-6;

        /// <summary>
        /// The element whose geometry this curve is, so that its end points can be referenced.
        /// </summary>
        internal ElementId OwnerId { get; set; }

        public abstract bool IsBound { get; }
        public abstract double Length { get; }
        public abstract XYZ GetEndPoint(int index);

        /// <summary>
        /// The point at the parameter; normalized parameters run from 0 at the start to 1 at the
        /// end, raw ones along the length (lines) or the angle (arcs).
        /// </summary>
        public abstract XYZ Evaluate(double parameter, bool normalized);

        public IntersectionResult Project(XYZ point)
        {
            XYZ closest = ClosestPoint(point);
            return new IntersectionResult { XYZPoint = closest, Distance = closest.DistanceTo(point) };
        }

        public double Distance(XYZ point) => Project(point).Distance;

        public SetComparisonResult Intersect(Curve curve) => Intersect(curve, out _);

        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = null;
            if (IsSame(curve))
            {
                return SetComparisonResult.Equal;
            }
            // Only lines and arcs are handled: a Line pair goes to IntersectLines, an Arc pair to
            // circle crossings, and any other mix is cast to Line and Arc. Results carry only
            // XYZPoint, with Distance left unset and no curve parameters, unlike Revit's
            // IntersectionResult.
            if (this is Line l1 && curve is Line l2)
            {
                return IntersectLines(l1, l2, out resultArray);
            }
            List<XYZ> points;
            if (this is Arc a1 && curve is Arc a2)
            {
                // CircleIntersections yields nothing for concentric circles. Two different arcs
                // sharing a stretch of one circle therefore give Disjoint, where Revit reports the
                // overlap.
                points = a1.CircleIntersections(a2).Where(p => a1.Contains(p) && a2.Contains(p)).ToList();
            }
            else
            {
                Line line = this as Line ?? (Line)curve;
                Arc arc = this as Arc ?? (Arc)curve;
                points = arc.LineIntersections(line).Where(p => arc.Contains(p) && line.Contains(p)).ToList();
            }
            return ToResult(points, out resultArray);
        }

        public Reference GetEndPointReference(int index) =>
            OwnerId == null ? null : new Reference(OwnerId) { EndIndex = index };

        public abstract Curve CreateTransformed(Transform transform);

        internal abstract XYZ ClosestPoint(XYZ point);
        internal abstract bool IsSame(Curve curve);

        internal bool Contains(XYZ point) => ClosestPoint(point).DistanceTo(point) < PointTolerance;

        private static SetComparisonResult ToResult(List<XYZ> points, out IntersectionResultArray resultArray)
        {
            resultArray = null;
            if (points.Count == 0)
            {
                return SetComparisonResult.Disjoint;
            }
            resultArray = new IntersectionResultArray();
            foreach (XYZ point in points)
            {
                resultArray.Append(new IntersectionResult { XYZPoint = point });
            }
            return SetComparisonResult.Overlap;
        }

        /// <summary>
        /// Crossing lines give Overlap with the crossing point; parallel lines sharing only one
        /// point give Subset with that point; collinear lines sharing more give Overlap with no
        /// points; a bound line lying in an unbound one gives Subset (Superset the other way).
        /// </summary>
        private static SetComparisonResult IntersectLines(Line a, Line b, out IntersectionResultArray resultArray)
        {
            resultArray = null;
            XYZ da = a.Direction, db = b.Direction, w = b.Origin - a.Origin;
            if (da.CrossProduct(db).GetLength() < XYZ.Tolerance)
            {
                if (w.CrossProduct(da).GetLength() > PointTolerance)
                {
                    return SetComparisonResult.Disjoint;
                }
                if (!a.IsBound || !b.IsBound)
                {
                    return a.IsBound ? SetComparisonResult.Subset : b.IsBound ? SetComparisonResult.Superset : SetComparisonResult.Equal;
                }
                double q0 = Line.ParameterOf(b.GetEndPoint(0), a), q1 = Line.ParameterOf(b.GetEndPoint(1), a);
                double t0 = Math.Max(0, Math.Min(q0, q1)), t1 = Math.Min(a.Length, Math.Max(q0, q1));
                if (t1 - t0 < -PointTolerance)
                {
                    return SetComparisonResult.Disjoint;
                }
                if (t1 - t0 > PointTolerance)
                {
                    return SetComparisonResult.Overlap;
                }
                resultArray = new IntersectionResultArray();
                resultArray.Append(new IntersectionResult { XYZPoint = a.Evaluate(t0, false) });
                return SetComparisonResult.Subset;
            }
            // Closest points of the two carrier lines; they cross where those coincide.
            double aa = da.DotProduct(da), ab = da.DotProduct(db), bb = db.DotProduct(db);
            double d = aa * bb - ab * ab;
            double s = (w.DotProduct(da) * bb - w.DotProduct(db) * ab) / d;
            XYZ point = a.Origin + da.Multiply(s);
            return ToResult(a.Contains(point) && b.Contains(point) ? new List<XYZ> { point } : new List<XYZ>(), out resultArray);
        }
    }

    public class Line : Curve
    {
        private readonly bool _bound;
        private readonly double _length;

        private Line(XYZ origin, XYZ direction, double length, bool bound)
        {
            Origin = origin;
            Direction = direction.Normalize();
            _length = length;
            _bound = bound;
        }

        /// <summary>
        /// Revit's shortest allowed curve, in feet.
        /// </summary>
        public const double ShortCurveTolerance = 0.00256;

        public XYZ Origin { get; }
        public XYZ Direction { get; }
        public override bool IsBound => _bound;
        public override double Length => _bound ? _length : double.PositiveInfinity;

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            double length = endpoint1.DistanceTo(endpoint2);
            if (length < ShortCurveTolerance)
            {
                throw new Exceptions.ArgumentsInconsistentException("Curve length is too small for Revit's tolerance.");
            }
            return new Line(endpoint1, endpoint2 - endpoint1, length, true);
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction) => new Line(origin, direction, 0, false);

        public override XYZ GetEndPoint(int index)
        {
            if (!_bound)
            {
                throw new Exceptions.InvalidOperationException("An unbound line has no end points.");
            }
            // Any index other than 0 gives the far end. Revit throws unless the index is 0 or 1.
            return index == 0 ? Origin : Origin + Direction.Multiply(_length);
        }

        public override XYZ Evaluate(double parameter, bool normalized) =>
            Origin + Direction.Multiply(normalized ? parameter * _length : parameter);

        public override Curve CreateTransformed(Transform transform) =>
            new Line(transform.OfPoint(Origin), transform.OfVector(Direction), _length, _bound) { OwnerId = OwnerId };

        internal static double ParameterOf(XYZ point, Line along) => (point - along.Origin).DotProduct(along.Direction);

        internal override XYZ ClosestPoint(XYZ point)
        {
            double t = ParameterOf(point, this);
            if (_bound)
            {
                t = Math.Max(0, Math.Min(_length, t));
            }
            return Evaluate(t, false);
        }

        internal override bool IsSame(Curve curve)
        {
            if (!(curve is Line line) || line.IsBound != IsBound)
            {
                return false;
            }
            if (!IsBound)
            {
                return Direction.CrossProduct(line.Direction).IsZeroLength() && line.Origin.Subtract(Origin).CrossProduct(Direction).GetLength() < PointTolerance;
            }
            XYZ p0 = GetEndPoint(0), p1 = GetEndPoint(1), q0 = line.GetEndPoint(0), q1 = line.GetEndPoint(1);
            return (p0.IsAlmostEqualTo(q0, PointTolerance) && p1.IsAlmostEqualTo(q1, PointTolerance))
                || (p0.IsAlmostEqualTo(q1, PointTolerance) && p1.IsAlmostEqualTo(q0, PointTolerance));
        }
    }

    public class Arc : Curve
    {
        private readonly XYZ _xDir;
        private readonly XYZ _yDir;
        private readonly double _endAngle;

        private Arc(XYZ center, double radius, XYZ xDir, XYZ yDir, double endAngle)
        {
            Center = center;
            Radius = radius;
            _xDir = xDir;
            _yDir = yDir;
            _endAngle = endAngle;
        }

        public XYZ Center { get; }
        public double Radius { get; }
        public XYZ Normal => _xDir.CrossProduct(_yDir);
        public override bool IsBound => true;
        public override double Length => Radius * _endAngle;

        /// <summary>
        /// The arc from the first end through the point on the arc to the second end.
        /// </summary>
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ a = end0 - pointOnArc, b = end1 - pointOnArc, axb = a.CrossProduct(b);
            if (axb.GetLength() < XYZ.Tolerance)
            {
                throw new Exceptions.ArgumentsInconsistentException("The points are collinear.");
            }
            // Circumcentre of the three points.
            XYZ center = pointOnArc + (b.Multiply(a.DotProduct(a)) - a.Multiply(b.DotProduct(b))).CrossProduct(axb)
                .Multiply(1 / (2 * axb.DotProduct(axb)));
            XYZ normal = (pointOnArc - end0).CrossProduct(end1 - pointOnArc).Normalize();
            XYZ xDir = (end0 - center).Normalize();
            var arc = new Arc(center, center.DistanceTo(end0), xDir, normal.CrossProduct(xDir), 0);
            return new Arc(center, arc.Radius, xDir, normal.CrossProduct(xDir), arc.AngleOf(end1, 2 * Math.PI));
        }

        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle)
        {
            XYZ xDir = plane.XVec.Multiply(Math.Cos(startAngle)).Add(plane.YVec.Multiply(Math.Sin(startAngle)));
            // The radius and angles are not checked, so a zero or negative radius, or an end angle
            // not past the start, still builds an arc. Revit throws for these.
            return new Arc(plane.Origin, radius, xDir, plane.Normal.CrossProduct(xDir), endAngle - startAngle);
        }

        /// <summary>
        /// As with Line, any index other than 0 gives the far end instead of throwing as Revit
        /// does.
        /// </summary>
        public override XYZ GetEndPoint(int index) => PointAt(index == 0 ? 0 : _endAngle);

        /// <summary>
        /// Raw parameters here run from 0 at the start to the sweep. Revit's raw arc parameters are
        /// the angles given to Create about the plane's XVec, so they differ from these whenever
        /// the start angle is not zero. For example, an arc from π/2 to π has raw parameters π/2 to
        /// π in Revit, but 0 to π/2 here.
        /// </summary>
        public override XYZ Evaluate(double parameter, bool normalized) => PointAt(normalized ? parameter * _endAngle : parameter);

        public override Curve CreateTransformed(Transform transform) =>
            new Arc(transform.OfPoint(Center), Radius, transform.OfVector(_xDir), transform.OfVector(_yDir), _endAngle) { OwnerId = OwnerId };

        private XYZ PointAt(double angle) => Center + _xDir.Multiply(Radius * Math.Cos(angle)) + _yDir.Multiply(Radius * Math.Sin(angle));

        /// <summary>
        /// Angle of the point's projection from the start, in [0, 2π), or the given full turn for
        /// the start itself.
        /// </summary>
        private double AngleOf(XYZ point, double fullTurn)
        {
            XYZ v = point - Center;
            double angle = Math.Atan2(v.DotProduct(_yDir), v.DotProduct(_xDir));
            if (angle < -XYZ.Tolerance)
            {
                angle += 2 * Math.PI;
            }
            return Math.Abs(angle) < XYZ.Tolerance ? fullTurn : angle;
        }

        internal override XYZ ClosestPoint(XYZ point)
        {
            double angle = AngleOf(point, 0);
            if (angle <= _endAngle)
            {
                return PointAt(angle);
            }
            XYZ p0 = GetEndPoint(0), p1 = GetEndPoint(1);
            return p0.DistanceTo(point) < p1.DistanceTo(point) ? p0 : p1;
        }

        internal override bool IsSame(Curve curve) =>
            curve is Arc arc && arc.Center.IsAlmostEqualTo(Center, PointTolerance) && Math.Abs(arc.Radius - Radius) < PointTolerance
            && ((arc.GetEndPoint(0).IsAlmostEqualTo(GetEndPoint(0), PointTolerance) && arc.GetEndPoint(1).IsAlmostEqualTo(GetEndPoint(1), PointTolerance))
                || (arc.GetEndPoint(0).IsAlmostEqualTo(GetEndPoint(1), PointTolerance) && arc.GetEndPoint(1).IsAlmostEqualTo(GetEndPoint(0), PointTolerance)))
            && arc.Evaluate(0.5, true).IsAlmostEqualTo(Evaluate(0.5, true), PointTolerance);

        /// <summary>
        /// Where the line's carrier crosses this arc's circle, in the arc's plane.
        /// </summary>
        internal IEnumerable<XYZ> LineIntersections(Line line)
        {
            XYZ o = line.Origin - Center, d = line.Direction;
            double b = o.DotProduct(d), c = o.DotProduct(o) - Radius * Radius, disc = b * b - c;
            if (disc < -PointTolerance)
            {
                yield break;
            }
            double root = Math.Sqrt(Math.Max(0, disc));
            yield return line.Origin + d.Multiply(-b - root);
            if (root > XYZ.Tolerance)
            {
                yield return line.Origin + d.Multiply(-b + root);
            }
        }

        /// <summary>
        /// Where this arc's circle crosses the other's, both lying in one plane.
        /// </summary>
        internal IEnumerable<XYZ> CircleIntersections(Arc other)
        {
            XYZ v = other.Center - Center;
            double d = v.GetLength();
            if (d < XYZ.Tolerance || d > Radius + other.Radius + PointTolerance || d < Math.Abs(Radius - other.Radius) - PointTolerance)
            {
                yield break;
            }
            double a = (Radius * Radius - other.Radius * other.Radius + d * d) / (2 * d);
            double h = Math.Sqrt(Math.Max(0, Radius * Radius - a * a));
            XYZ u = v.Normalize(), mid = Center + u.Multiply(a), across = Normal.CrossProduct(u);
            yield return mid + across.Multiply(h);
            if (h > XYZ.Tolerance)
            {
                yield return mid - across.Multiply(h);
            }
        }
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> _curves = new List<Curve>();

        /// <summary>
        /// Each curve must start where the previous one ends, as Revit requires.
        /// </summary>
        public void Append(Curve curve)
        {
            if (_curves.Count > 0 && !_curves.Last().GetEndPoint(1).IsAlmostEqualTo(curve.GetEndPoint(0), Curve.PointTolerance))
            {
                throw new Exceptions.ArgumentException("The curve is not contiguous with the loop.");
            }
            _curves.Add(curve);
        }

        public bool IsOpen() => _curves.Count == 0 || !_curves.Last().GetEndPoint(1).IsAlmostEqualTo(_curves[0].GetEndPoint(0), Curve.PointTolerance);

        internal CurveLoop Transformed(Transform transform)
        {
            var loop = new CurveLoop();
            loop._curves.AddRange(_curves.Select(c => c.CreateTransformed(transform)));
            return loop;
        }

        public IEnumerator<Curve> GetEnumerator() => _curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
