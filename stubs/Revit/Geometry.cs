// Stand-in for the CAD host's API (Autodesk.Revit.DB geometry): points, lines, arcs, loops,
// transforms and boxes with real arithmetic. Not the host's code; only the members the add-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public static readonly XYZ Zero = new XYZ(0, 0, 0);
        public static readonly XYZ BasisX = new XYZ(1, 0, 0);
        public static readonly XYZ BasisY = new XYZ(0, 1, 0);
        public static readonly XYZ BasisZ = new XYZ(0, 0, 1);

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator *(XYZ a, double s) => new XYZ(a.X * s, a.Y * s, a.Z * s);
        public static XYZ operator /(XYZ a, double s) => new XYZ(a.X / s, a.Y / s, a.Z / s);

        public XYZ Negate() => new XYZ(-X, -Y, -Z);
        public double DotProduct(XYZ source) => X * source.X + Y * source.Y + Z * source.Z;
        public XYZ CrossProduct(XYZ source) => new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);
        public double GetLength() => Math.Sqrt(DotProduct(this));
        public XYZ Normalize() => this / GetLength();
        public double DistanceTo(XYZ source) => (this - source).GetLength();
        public bool IsAlmostEqualTo(XYZ source, double tolerance) => DistanceTo(source) <= tolerance;

        public override string ToString() => $"({X}, {Y}, {Z})";
    }

    public abstract class Curve
    {
        public abstract XYZ GetEndPoint(int index);

        public abstract double Length { get; }
        public abstract IList<XYZ> Tessellate();
        public abstract Curve CreateReversed();

        /// <summary>
        /// The curve moved sideways by distance, towards the curve's direction crossed with the
        /// reference vector.
        /// </summary>
        public abstract Curve CreateOffset(double offsetDist, XYZ referenceVector);

        internal abstract XYZ PointAt(double t);
    }

    public class Line : Curve
    {
        private readonly XYZ start;
        private readonly XYZ end;

        private Line(XYZ start, XYZ end)
        {
            this.start = start;
            this.end = end;
        }

        /// <summary>
        /// Like the host, refuses a line shorter than the short-curve tolerance.
        /// </summary>
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            if (endpoint1.DistanceTo(endpoint2) < ApplicationServices.Application.ShortCurveToleranceValue)
            {
                throw new ArgumentException("Curve length is too small for Revit's tolerance.");
            }
            return new Line(endpoint1, endpoint2);
        }

        public XYZ Direction => (end - start).Normalize();
        public override double Length => start.DistanceTo(end);
        /// <summary>
        /// Any index other than 0 gives the end point here; the host's Curve.GetEndPoint throws for
        /// an index other than 0 or 1.
        /// </summary>
        public override XYZ GetEndPoint(int index) => index == 0 ? start : end;
        public override IList<XYZ> Tessellate() => new List<XYZ> { start, end };
        public override Curve CreateReversed() => new Line(end, start);

        public override Curve CreateOffset(double offsetDist, XYZ referenceVector)
        {
            XYZ shift = Direction.CrossProduct(referenceVector).Normalize() * offsetDist;
            return new Line(start + shift, end + shift);
        }

        internal override XYZ PointAt(double t) => start + (end - start) * t;
    }

    public class Arc : Curve
    {
        private readonly double startAngle;
        private readonly double endAngle;

        private Arc(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            Center = center;
            Radius = radius;
            this.startAngle = startAngle;
            this.endAngle = endAngle;
            XDirection = xAxis.Normalize();
            YDirection = yAxis.Normalize();
        }

        /// <summary>
        /// The arc runs counter-clockwise around xAxis x yAxis from startAngle to endAngle; a full
        /// turn is refused, as the host refuses a closed bound arc.
        /// </summary>
        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            if (radius <= 0 || endAngle <= startAngle || endAngle - startAngle >= 2 * Math.PI - 1.0e-9)
            {
                throw new ArgumentException("The arc's radius or angles are not valid.");
            }
            return new Arc(center, radius, startAngle, endAngle, xAxis, yAxis);
        }

        /// <summary>
        /// Center, XDirection and YDirection are private in this stub; the host's Arc exposes all
        /// three publicly.
        /// </summary>
        private XYZ Center { get; }
        public double Radius { get; }
        private XYZ XDirection { get; }
        private XYZ YDirection { get; }
        public XYZ Normal => XDirection.CrossProduct(YDirection);
        public override double Length => Radius * (endAngle - startAngle);

        /// <summary>
        /// As with Line, any nonzero index gives the end point instead of throwing as the host
        /// does.
        /// </summary>
        public override XYZ GetEndPoint(int index) => PointAt(index == 0 ? 0 : 1);

        /// <summary>
        /// Points about every 6 degrees, ends included.
        /// </summary>
        public override IList<XYZ> Tessellate()
        {
            int count = Math.Max(2, (int)Math.Ceiling((endAngle - startAngle) / (Math.PI / 30)));
            return Enumerable.Range(0, count + 1).Select(i => PointAt((double)i / count)).ToList();
        }

        public override Curve CreateReversed() => new Arc(Center, Radius, -endAngle, -startAngle, XDirection, YDirection.Negate());

        public override Curve CreateOffset(double offsetDist, XYZ referenceVector)
        {
            double radius = Radius + Math.Sign(Normal.DotProduct(referenceVector)) * offsetDist;
            return new Arc(Center, radius, startAngle, endAngle, XDirection, YDirection);
        }

        internal override XYZ PointAt(double t)
        {
            double angle = startAngle + (endAngle - startAngle) * t;
            return Center + XDirection * (Radius * Math.Cos(angle)) + YDirection * (Radius * Math.Sin(angle));
        }
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        /// <summary>
        /// How far apart two curve ends may be and still join.
        /// </summary>
        internal const double JoinTolerance = 0.0005;

        private readonly List<Curve> curves = new List<Curve>();

        public static CurveLoop Create(IList<Curve> curves)
        {
            CurveLoop loop = new CurveLoop();
            foreach (Curve curve in curves)
            {
                loop.Append(curve);
            }
            return loop;
        }

        /// <summary>
        /// A curve must start where the loop ends, or the host refuses it.
        /// </summary>
        public void Append(Curve curve)
        {
            if (curves.Count > 0 && !curves.Last().GetEndPoint(1).IsAlmostEqualTo(curve.GetEndPoint(0), JoinTolerance))
            {
                throw new ArgumentException("The curve is not contiguous with the curve loop.");
            }
            curves.Add(curve);
        }

        public bool IsOpen() => curves.Count == 0 || !curves.Last().GetEndPoint(1).IsAlmostEqualTo(curves[0].GetEndPoint(0), JoinTolerance);

        public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Area enclosed by the loop in the XY plane, positive when it runs counter-clockwise.
        /// </summary>
        internal double SignedArea()
        {
            List<XYZ> points = curves.SelectMany(c => c.Tessellate().Take(c.Tessellate().Count - 1)).ToList();
            double sum = 0;
            for (int i = 0; i < points.Count; i++)
            {
                XYZ a = points[i];
                XYZ b = points[(i + 1) % points.Count];
                sum += a.X * b.Y - b.X * a.Y;
            }
            return sum / 2.0;
        }
    }

    public class Transform
    {
        public Transform(Transform source)
        {
            Origin = source.Origin;
            BasisX = source.BasisX;
            BasisY = source.BasisY;
            BasisZ = source.BasisZ;
        }

        private Transform(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin;
            BasisX = basisX;
            BasisY = basisY;
            BasisZ = basisZ;
        }

        public static Transform Identity => new Transform(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }

        public static Transform CreateTranslation(XYZ vector) => new Transform(vector, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

        public XYZ OfPoint(XYZ point) => Origin + OfVector(point);
        public XYZ OfVector(XYZ vector) => BasisX * vector.X + BasisY * vector.Y + BasisZ * vector.Z;

        public Transform ScaleBasis(double scale) => new Transform(Origin, BasisX * scale, BasisY * scale, BasisZ * scale);
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
        public Transform Transform { get; set; } = Transform.Identity;
    }

    public class Outline
    {
        /// <summary>
        /// The maximum point is dropped in this stub, which has no MaximumPoint; the host's Outline
        /// keeps both corners.
        /// </summary>
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = minimumPoint;
        }

        public XYZ MinimumPoint { get; }
    }
}
