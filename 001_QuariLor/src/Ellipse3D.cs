/*
 * Describes an ellipse in 3D space by its centre, long- and short-axis endpoints, plane parameters
 * and conic coefficients, and answers geometric questions about it. Most queries build a local
 * system from a centre and one endpoint of each axis, solve in that plane, and map the results out
 * with ConvertBack. GetPointOnEllipse caches its local system and semi-axes in private fields on
 * its first call.
 */
using QuariLor.Geometry;
using QuariLor.SurfaceFitting;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace QuariLor
{
    public class Ellipse3D
    {
        public Coordinate Center { get; set; }
        public Coordinate ShortAxisP1 { get; set; }
        public Coordinate ShortAxisP2 { get; set; }
        public Coordinate LongAxisP1 { get; set; }
        public Coordinate LongAxisP2 { get; set; }
        public FlatSurfaceParmeties SurfaceParmeter { get; set; }
        public Coordinate NormalVector
        {
            get
            {
                return this.SurfaceParmeter.GetNormal();
            }
        }
        public double[] ABCDEF { get; set; }
        public double ShortAxisLenght
        {
            get
            {
                return (this.ShortAxisP1 - this.ShortAxisP2).GetLenght();
            }
        }
        public double LongAxisLenght
        {
            get
            {
                return (this.LongAxisP1 - this.LongAxisP2).GetLenght();
            }
        }
        /// <summary>
        /// The cross product of the two axis vectors is perpendicular to the plane they span, so it
        /// serves as the plane normal; it is not normalised.
        /// </summary>
        public Coordinate GetNormal()
        {
            return VectorTool.CrossProduct(this.LongAxisP1 - this.LongAxisP2, this.ShortAxisP1 - this.ShortAxisP2);
        }

        public Coordinate GetCenter()
        {
            return (this.LongAxisP1 + this.LongAxisP2) / 2.0;
        }

        /// <summary>
        /// Each point is converted through XYZ.ConvertBack with currentSys. ABCDEF and
        /// SurfaceParmeter are assigned, so the result shares those objects, while fit points and
        /// residuals are added entry by entry into the new lists.
        /// </summary>
        public Ellipse3D ConvertBack(TMOSCoorsSys currentSys)
        {
            Ellipse3D localEllipse = this;

            Ellipse3D result = new Ellipse3D();
            result.Center = new Coordinate(new XYZ(localEllipse.Center).ConvertBack(currentSys));
            result.LongAxisP1 = new Coordinate(new XYZ(localEllipse.LongAxisP1).ConvertBack(currentSys));
            result.LongAxisP2 = new Coordinate(new XYZ(localEllipse.LongAxisP2).ConvertBack(currentSys));
            result.ShortAxisP1 = new Coordinate(new XYZ(localEllipse.ShortAxisP1).ConvertBack(currentSys));
            result.ShortAxisP2 = new Coordinate(new XYZ(localEllipse.ShortAxisP2).ConvertBack(currentSys));

            result.ABCDEF = this.ABCDEF;

            result.UseToFitPoints.AddRange(localEllipse.UseToFitPoints);
            result.Residuals.AddRange(localEllipse.Residuals);

            result.SurfaceParmeter = this.SurfaceParmeter;

            return result;
        }

        public XYZ[] GetZAxisProjection()
        {
            XYZ localZAxis = new XYZ(0, 0, 1);
            Coordinate normalVector = GetNormal();

            double angDeg = System.Math.Abs(VectorTool.GetAngleBetweenTwoVector(localZAxis, normalVector));
            // When the normal is parallel to Z, by an exact 0 or 180 degree angle, there is no
            // direction to project and the method returns null.
            if (angDeg == 0 || angDeg == 180)
                return null;

            TMOSCoorsSys localSys = new TMOSCoorsSys(GetCenter().ToXYZ(), LongAxisP1.ToXYZ(), ShortAxisP1.ToXYZ());

            XYZ p1 = (GetCenter().ToXYZ() + new XYZ(0, 0, 1)).GetLocalCoord(localSys);

            // The point one unit above the centre, expressed in local coordinates, gives the slope
            // k of a line through the local origin.
            double k = p1.Y / p1.X;

            double a = LongAxisLenght / 2.0;
            double b = ShortAxisLenght / 2.0;

            GetCrossLine(a, b, k, out double[] p11, out double[] p12);

            return new XYZ[] { new XYZ(p11[0], p11[1]).ConvertBack(localSys), new XYZ(p12[0], p12[1]).ConvertBack(localSys) };
        }


        /// <summary>
        /// Intersects y = kx with x²/a² + y²/b² = 1, which gives x = sqrt(a²b²/(b² + a²k²)) and its
        /// mirror through the origin. For a = 2, b = 1, k = 1: x = sqrt(4/5) ≈ 0.894, so the points
        /// are (0.894, 0.894) and (-0.894, -0.894).
        /// </summary>
        static void GetCrossLine(double a, double b,double k,out double[] p1,out double[] p2)
        {
            double aa = a * a;
            double bb = b * b;
            double kk = k * k;

            double x = System.Math.Sqrt(aa * bb / (bb + aa * kk));
            double y = k * x;
            double y2 = -1.0 * k * x;

            p1 = new double[] { x, y }; p2 = new double[] { -1.0 * x, y2 };
        }

        public XYZ[] GetHorPlaneIntersecLine()
        {
            XYZ localZAxis = new XYZ(0, 0, 1);
            Coordinate normalVector = GetNormal();

            double angDeg = System.Math.Abs(VectorTool.GetAngleBetweenTwoVector(localZAxis, normalVector));
            if (angDeg == 0 || angDeg == 180)
                return null;

            // Z crossed with the normal is horizontal and perpendicular to the normal, so it lies
            // in the ellipse plane; the chord along it is where a horizontal plane through the
            // centre cuts the ellipse.
            XYZ line = localZAxis.CrossProduct(GetNormal().ToXYZ()).GetUintVector();

            TMOSCoorsSys localSys = new TMOSCoorsSys(GetCenter().ToXYZ(), LongAxisP1.ToXYZ(), ShortAxisP1.ToXYZ());

            XYZ p1 = (GetCenter().ToXYZ() + line).GetLocalCoord(localSys);

            double k = p1.Y / p1.X;

            double a = LongAxisLenght / 2.0;
            double b = ShortAxisLenght / 2.0;

            GetCrossLine(a, b, k, out double[] p11, out double[] p12);
            
            return new XYZ[] { new XYZ(p11[0], p11[1]).ConvertBack(localSys), new XYZ(p12[0], p12[1]).ConvertBack(localSys) };
        }

        public List<Coordinate> SimulatePoints { get; } = new List<Coordinate>();
        public List<ICoordinate> UseToFitPoints { get; } = new List<ICoordinate>();
        [Description("残差")]
        public List<double> Residuals { get; } = new List<double>();

        TMOSCoorsSys localCoordSys = null;

        /// <summary>
        /// Semi-axes and their squares, set together with localCoordSys on the first
        /// GetPointOnEllipse call, so later changes to the axis points are not picked up.
        /// </summary>
        double a2, b2, a, b;

        public Coordinate[] GetPointOnEllipse(double angToLongAxisDeg)
        {
            if (localCoordSys == null)
            {
                a = LongAxisLenght / 2.0;
                b = ShortAxisLenght / 2.0;
                localCoordSys = new TMOSCoorsSys(Center.ToXYZ(), LongAxisP1.ToXYZ(), ShortAxisP1.ToXYZ());
                a2 = a * a;
                b2 = b * b;
            }

            Coordinate localP1, localP2;
            // tan(90°) has no finite value, so that angle is handled directly as the points at ±b
            // on local X.
            if (angToLongAxisDeg == 90)
            {
                localP1 = new Coordinate(b, 0, 0);
                localP2 = new Coordinate(-b, 0, 0);
            }
            else
            {
                double tanAng = System.Math.Tan(MathTool.DegToRad(angToLongAxisDeg));
                // Here a lies along local Y: (tan·tt, tt) satisfies x²/b² + y²/a² = 1. At 0° tt =
                // a, giving (0, ∓a); for a = 2, b = 1 at 45°, tt ≈ 0.894 and the points are
                // (∓0.894, ∓0.894).
                double tt = System.Math.Sqrt(a2 * b2 / (b2 + a2 * tanAng * tanAng));

                localP1 = new Coordinate(-1 * tanAng * tt, -1 * tt, 0);
                localP2 = new Coordinate(-1 * -1 * tanAng * tt, -1 * -1 * tt, 0);
            }

            return new Coordinate[] { new Coordinate(localP1.ToXYZ().ConvertBack(localCoordSys)), new Coordinate(localP2.ToXYZ().ConvertBack(localCoordSys)) };
        }
    }
}
