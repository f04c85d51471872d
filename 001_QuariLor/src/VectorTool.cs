/*
 * Geometry helpers shared across the library, taking raw doubles, double arrays or
 * ICoordinate/IXY/IXYZ objects. Most object overloads unpack E, N, Z and forward to the numeric
 * forms, so lengths, angles and distances agree whichever form is passed. The distance,
 * projection, side and trace methods all read a FlatSurfaceParmeties plane as A·E + B·N + C·Z + D
 * = 0. The plane-shape methods chain a least-squares plane fit, projection onto it, a local frame
 * and a caller-supplied 2D fit, then map the 2D result back into space. The three-number
 * Coordinate constructor is called with N, E, Z throughout.
 */
using QuariLor.Geometry;
using QuariLor.SurfaceFitting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor
{
    /// <summary>
    /// 向量工具：点积、叉积、距离、旋转、投影、局部坐标。
    /// 坐标参与向量运算时按 E、N、Z 的顺序（即 X、Y、Z）。
    /// </summary>
    public static partial class VectorTool
    {
        #region 点积 叉积 长度
        public static double DotProduct(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            return x1 * x2 + y1 * y2 + z1 * z2;
        }

        public static double DotProduct(double x1, double y1, double x2, double y2)
        {
            return x1 * x2 + y1 * y2;
        }

        public static double DotProduct(double[] v1, double[] v2)
        {
            return v1.Dot(v2);
        }

        /// <summary>
        /// Component order does not matter for a dot product, so pairing E, N and Z is enough.
        /// </summary>
        public static double DotProduct(ICoordinate v1, ICoordinate v2)
        {
            return v1.E * v2.E + v1.N * v2.N + v1.Z * v2.Z;
        }

        public static double[] CrossProduct(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            // Right-handed cross product in argument order: (1,0,0) × (0,1,0) = (0,0,1).
            return new double[] { y1 * z2 - z1 * y2, z1 * x2 - x1 * z2, x1 * y2 - y1 * x2 };
        }

        public static double[] CrossProduct(double[] v1, double[] v2)
        {
            return CrossProduct(v1[0], v1[1], v1[2], v2[0], v2[1], v2[2]);
        }

        /// <summary>
        /// 坐标的叉积，按 N、E、Z 的分量顺序计算
        /// </summary>
        public static Coordinate CrossProduct(ICoordinate v1, ICoordinate v2)
        {
            // Inputs are fed as N, E, Z, and the result components go to the Coordinate
            // constructor in that same order.
            var c = CrossProduct(v1.N, v1.E, v1.Z, v2.N, v2.E, v2.Z);
            return new Coordinate(c[0], c[1], c[2]);
        }

        public static double GetLenght(double dx, double dy)
        {
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public static double GetLenght(double dx, double dy, double dz)
        {
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        public static double GetVectorLenght(this ICoordinate v)
        {
            return GetLenght(v.E, v.N, v.Z);
        }

        public static double[] GetUnit(double[] v)
        {
            // A zero vector divides 0 by 0, giving NaN in every component.
            double len = Math.Sqrt(v.Dot(v));
            return v.Select(t => t / len).ToArray();
        }

        public static double[] Reduce(double[] v1, double[] v2)
        {
            // The length is the shorter input's, so extra components are ignored: Reduce([5,5,5],
            // [1,2]) = [4,3]. GetDistance relies on this for arrays of different sizes.
            double[] ret = new double[Math.Min(v1.Length, v2.Length)];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = v1[i] - v2[i];
            }
            return ret;
        }
        #endregion

        #region 距离
        public static double GetDistance(double x1, double y1, double x2, double y2)
        {
            return GetLenght(x2 - x1, y2 - y1);
        }

        /// <summary>
        /// 两个数组点的距离，按两者共有的维数计算
        /// </summary>
        public static double GetDistance(double[] p1, double[] p2)
        {
            return Math.Sqrt(Reduce(p1, p2).Sum(t => t * t));
        }

        public static double GetHD(double n1, double e1, double n2, double e2)
        {
            return GetLenght(n2 - n1, e2 - e1);
        }

        public static double GetTwoCoordinateHD(ICoordinate p1, ICoordinate p2)
        {
            // Horizontal distance only; Z is ignored.
            return GetLenght(p2.N - p1.N, p2.E - p1.E);
        }

        public static double GetTwoCoordinateDistance(ICoordinate p1, ICoordinate p2)
        {
            return GetLenght(p2.N - p1.N, p2.E - p1.E, p2.Z - p1.Z);
        }

        public static double GetTwoCoordinateDistance(double e1, double n1, double z1, double e2, double n2, double z2)
        {
            return GetLenght(e2 - e1, n2 - n1, z2 - z1);
        }

        /// <summary>
        /// 点集中任意两点间的最大空间距离（少于两点时为0）
        /// </summary>
        public static double GetMaxDistance<T>(this IEnumerable<T> points) where T : ICoordinate
        {
            var list = points.ToList();
            double max = 0;
            // Every pair is checked once, so the cost grows with the square of the point count.
            for (int i = 0; i < list.Count; i++)
                for (int j = i + 1; j < list.Count; j++)
                    max = Math.Max(max, GetTwoCoordinateDistance(list[i], list[j]));
            return max;
        }

        /// <summary>
        /// 平面点 p 到过 a、b 的直线的距离（取数组前两维）
        /// </summary>
        public static double GetPointToLineDistance(double[] p, double[] a, double[] b)
        {
            double vx = b[0] - a[0], vy = b[1] - a[1];
            double len = GetLenght(vx, vy);
            // When a and b coincide there is no line, and the distance to a itself is returned.
            if (len == 0) return GetDistance(p[0], p[1], a[0], a[1]);
            // This is |v × (p − a)| / |v|: for p(0,1), a(0,0), b(2,0) it is |2·1 − 0| / 2 = 1.
            return Math.Abs(vx * (p[1] - a[1]) - vy * (p[0] - a[0])) / len;
        }

        /// <summary>
        /// 平面点到断面线（起点到终点）的距离
        /// </summary>
        public static double CalDistanceToSection(ICoordinate p, VectorLine section)
        {
            // Only E (as x) and N (as y) are used; heights are ignored.
            return GetPointToLineDistance(new[] { p.E, p.N }, new[] { section.BeginE, section.BeginN }, new[] { section.EndE, section.EndN });
        }

        /// <summary>
        /// 空间点 p 到过 a、b 的直线的距离
        /// </summary>
        public static double GetDistancToVector(ICoordinate p, ICoordinate a, ICoordinate b)
        {
            var v = new double[] { b.E - a.E, b.N - a.N, b.Z - a.Z };
            var w = new double[] { p.E - a.E, p.N - a.N, p.Z - a.Z };
            var c = CrossProduct(v, w);
            // This is the area of the parallelogram on v and w divided by its base |v|; coinciding
            // a and b make both 0, and the result is NaN.
            return Math.Sqrt(c.Dot(c)) / Math.Sqrt(v.Dot(v));
        }
        #endregion

        #region 角度
        /// <summary>
        /// 平面向量夹角，单位度
        /// </summary>
        public static double GetAngle(double[] v1, double[] v2)
        {
            // cos is clamped to [-1, 1] because rounding can push it just outside, where Math.Acos
            // returns NaN. The result lies in 0–180° with no sign.
            double cos = (v1[0] * v2[0] + v1[1] * v2[1]) / (GetLenght(v1[0], v1[1]) * GetLenght(v2[0], v2[1]));
            return MathTool.RadToDeg(Math.Acos(Math.Max(-1, Math.Min(1, cos))));
        }

        /// <summary>
        /// 平面向量(x1,y1)与(x2,y2)的夹角，单位度
        /// </summary>
        public static double GetAngle(double x1, double y1, double x2, double y2)
        {
            return GetAngle(new[] { x1, y1 }, new[] { x2, y2 });
        }

        /// <summary>
        /// 空间向量夹角，单位度
        /// </summary>
        public static double GetAngleBetweenTwoVector(ICoordinate v1, ICoordinate v2)
        {
            double cos = DotProduct(v1, v2) / (GetVectorLenght(v1) * GetVectorLenght(v2));
            return MathTool.RadToDeg(Math.Acos(Math.Max(-1, Math.Min(1, cos))));
        }

        /// <summary>
        /// 平面与水平面的夹角，单位度
        /// </summary>
        public static double GetAngleToXYPlane(FlatSurfaceParmeties plane)
        {
            double len = GetLenght(plane.A, plane.B, plane.C);
            // |C| / |n| is the cosine between the normal and the vertical, and Abs keeps the
            // result in 0–90° whichever way the normal points. A horizontal plane (only C
            // non-zero) gives 0, and a vertical one (C = 0) gives 90.
            return MathTool.RadToDeg(Math.Acos(Math.Min(1, Math.Abs(plane.C) / len)));
        }

        /// <summary>
        /// 点(px,py)是否在向量(vx,vy)的右侧
        /// </summary>
        public static bool IsAtRightSize(double vx, double vy, double px, double py)
        {
            // This is the sign of the 2D cross product v × p: for v = (1,0) and p = (0,-1) it is
            // -1, so p is on the right. Points on the line give 0 and return false.
            return vx * py - vy * px < 0;
        }

        /// <summary>
        /// 平面点是否在多边形内
        /// </summary>
        public static bool IsPointInBorder<T>(IList<T> border, IXY point) where T : IXY
        {
            return MathTool.IsPointInPolygon(border, point.X, point.Y);
        }
        #endregion

        #region 旋转与沿向量
        /// <summary>
        /// 向量 v 绕单位轴 axis 旋转 angleDeg 度（右手法则）
        /// </summary>
        public static double[] RotateAroundVector(double[] v, double[] axis, double angleDeg)
        {
            double a = MathTool.DegToRad(angleDeg);
            double cos = Math.Cos(a), sin = Math.Sin(a);
            var k = axis;
            var kxv = CrossProduct(k, v);
            double kv = k.Dot(v);
            double[] ret = new double[3];
            for (int i = 0; i < 3; i++)
            {
                // Rodrigues' rotation uses axis as given, so axis must already have unit length.
                // Example: v = (1,0,0), axis = (0,0,1) and 90° give ≈ (0,1,0).
                ret[i] = v[i] * cos + kxv[i] * sin + k[i] * kv * (1 - cos);
            }
            return ret;
        }

        /// <summary>
        /// 点 p 沿向量方向移动 dis（就地修改）
        /// </summary>
        public static void AddDisAlongVector(ICoordinate p, ICoordinate vector, double dis)
        {
            // A zero-length vector divides by zero and fills p with NaN.
            double len = GetVectorLenght(vector);
            p.N += vector.N / len * dis;
            p.E += vector.E / len * dis;
            p.Z += vector.Z / len * dis;
        }

        /// <summary>
        /// 从 start 沿 vector 方向距离 dis 的点
        /// </summary>
        public static Coordinate GetCoordinateAlongVector(ICoordinate vector, ICoordinate start, double dis)
        {
            double len = GetVectorLenght(vector);
            // The direction is normalised first, so dis is a true distance; a negative dis goes
            // backwards, which GetCoordinatesAlongVector uses.
            return new Coordinate(start.N + vector.N / len * dis, start.E + vector.E / len * dis, start.Z + vector.Z / len * dis);
        }

        /// <summary>
        /// 过 start 沿 vector 方向前后各 dis 的两点
        /// </summary>
        public static Coordinate[] GetCoordinatesAlongVector(ICoordinate vector, ICoordinate start, double dis)
        {
            return new Coordinate[] { GetCoordinateAlongVector(vector, start, -dis), GetCoordinateAlongVector(vector, start, dis) };
        }

        /// <summary>
        /// 点 p 在直线 a-b 上的垂足
        /// </summary>
        public static Coordinate GetPointOnVectorProjection(ICoordinate p, ICoordinate a, ICoordinate b)
        {
            return MathTool.GetPointOnVectorProjection(p, a, b);
        }

        /// <summary>
        /// 平面(N,E)内点 p 到直线 a-b 的垂足
        /// </summary>
        public static Coordinate GetCoordPerpendToVector(ICoordinate p, ICoordinate a, ICoordinate b)
        {
            double vn = b.N - a.N, ve = b.E - a.E;
            double len2 = vn * vn + ve * ve;
            double t = ((p.N - a.N) * vn + (p.E - a.E) * ve) / len2; // NaN when a and b coincide in plan
            // t is the fraction along a→b at the foot and is not clamped, so the foot may lie
            // beyond a or b; Z is copied from p, not interpolated. Example: a(N0,E0), b(N2,E0) and
            // p(N1,E1) give t = 0.5 and a foot at (N1, E0).
            return new Coordinate(a.N + t * vn, a.E + t * ve, p.Z);
        }
        #endregion

        #region 平面
        /// <summary>
        /// 过三点的平面
        /// </summary>
        public static FlatSurfaceParmeties GetPlaneParmeter(ICoordinate p1, ICoordinate p2, ICoordinate p3)
        {
            return new FlatSurfaceParmeties(p1, p2, p3);
        }

        /// <summary>
        /// 点到平面的距离（无符号）
        /// </summary>
        public static double GetDistanceToPlane(ICoordinate p, FlatSurfaceParmeties plane)
        {
            // Example: the plane Z = 5, stored as C = 1 and D = −5, gives |Z − 5| for any point.
            return Math.Abs(plane.A * p.E + plane.B * p.N + plane.C * p.Z + plane.D) / GetLenght(plane.A, plane.B, plane.C);
        }

        public static double GetDistanceToPlane(XYZ p, FlatSurfaceParmeties plane)
        {
            // The cast selects the ICoordinate overload; without it the call would resolve to this
            // same method and recurse.
            return GetDistanceToPlane((ICoordinate)p, plane);
        }

        public static double DistPt2Panel<T>(T p, FlatSurfaceParmeties plane) where T : ICoordinate
        {
            return GetDistanceToPlane(p, plane);
        }

        private static void Project(FlatSurfaceParmeties plane, double e, double n, double z, out double pe, out double pn, out double pz)
        {
            double l2 = plane.A * plane.A + plane.B * plane.B + plane.C * plane.C;
            // t is the signed plane value divided by |n|², so subtracting t·n lands exactly on the
            // plane. For Z = 5 (C = 1, D = −5), a point at Z = 8 gives t = 3 and moves to Z = 5.
            double t = (plane.A * e + plane.B * n + plane.C * z + plane.D) / l2;
            pe = e - plane.A * t;
            pn = n - plane.B * t;
            pz = z - plane.C * t;
        }

        /// <summary>
        /// 点在平面上的投影
        /// </summary>
        public static T GetPointToPlaneProjection<T>(FlatSurfaceParmeties plane, ICoordinate p) where T : ICoordinate, new()
        {
            Project(plane, p.E, p.N, p.Z, out double e, out double n, out double z);
            // Only E, N and Z of the new T are set, which is why T needs a parameterless
            // constructor.
            return new T { E = e, N = n, Z = z };
        }

        public static ICoordinate GetPointToPlaneProjection(FlatSurfaceParmeties plane, ICoordinate p)
        {
            return GetPointToPlaneProjection<Coordinate>(plane, p);
        }

        public static XYZ GetPointToPlaneProjection(FlatSurfaceParmeties plane, XYZ p)
        {
            return GetPointToPlaneProjection<XYZ>(plane, p);
        }

        public static T ProjectTo<T>(ICoordinate p, FlatSurfaceParmeties plane) where T : ICoordinate, new()
        {
            return GetPointToPlaneProjection<T>(plane, p);
        }

        /// <summary>
        /// 平面上的点在平面内拟合形状：在平面的局部坐标系内取平面坐标交给 fitFunc，结果点换回空间坐标
        /// </summary>
        public static CommonExecuteResult GetFitPlaneShapePointIn3DSpace(List<Coordinate> planePoints, FlatSurfaceParmeties plane, Func<XY[], CommonExecuteResult<XY[]>> fitFunc, out List<Coordinate> planeShape)
        {
            planeShape = new List<Coordinate>();
            // The frame comes from MathTool.GetBestCoorsSys; if it fails, that failure is passed
            // on and planeShape stays empty.
            var sysRes = MathTool.GetBestCoorsSys(planePoints.ToList<ICoordinate>());
            if (!sysRes.IsSuccess)
            {
                return new CommonExecuteResult(sysRes.InnerException);
            }
            var sys = sysRes.Content;
            // Each point's coordinates in that local frame are cast to XY for the 2D fit.
            var xys = planePoints.Select(p => (XY)p.GetLocalCoord<XYZ>(sys)).ToArray();
            var fitRes = fitFunc(xys);
            if (!fitRes.IsSuccess)
            {
                return new CommonExecuteResult(fitRes.InnerException);
            }
            foreach (var xy in fitRes.Content)
            {
                // Fitted 2D points are placed at local Z = 0 and converted back through the same
                // frame.
                var world = new XYZ(xy.X, xy.Y, 0).ConvertBack<XYZ>(sys);
                planeShape.Add(new Coordinate(world));
            }
            // The result carries no content; the shape comes back through planeShape, which is
            // filled only after a successful fit.
            return new CommonExecuteResult() { IsSuccess = true };
        }

        /// <summary>
        /// 点集先拟合平面并投影到平面上，投影点在平面的局部坐标系内的平面坐标（pointsOnPlane，Z 为 0）交给 fitFunc，
        /// 其结果点换回空间坐标（planeShape）
        /// </summary>
        public static CommonExecuteResult GetFitPlaneShapePointIn3DSpace(List<ICoordinate> coordinates, Func<List<XYR>, CommonExecuteResult<XY[]>> fitFunc,
            out FlatSurfaceParmeties plane, out List<Coordinate> pointsOnPlane, out List<Coordinate> planeShape)
        {
            var onPlane = new List<Coordinate>();
            // pointsOnPlane is the same list the lambda below fills, so it stays empty if the
            // plane fit or the local frame fails.
            pointsOnPlane = onPlane;
            planeShape = new List<Coordinate>();
            var planeRes = new FlatSurfaceFitterLS() { RemoveNoise = false }.GetFlatSurfaceParmeter(coordinates);
            // plane is assigned before the success check, so on failure it holds whatever Content
            // the failed result carries.
            plane = planeRes.Content;
            if (!planeRes.IsSuccess)
            {
                return new CommonExecuteResult(planeRes.InnerException);
            }
            // All points are projected onto the fitted plane first, so the local frame is built
            // from coplanar points.
            var projections = coordinates.Select(p => GetPointToPlaneProjection<Coordinate>(planeRes.Content, p)).ToList();
            // the plane coordinates the 4-argument form hands its fitFunc are the projections' pointsOnPlane
            return GetFitPlaneShapePointIn3DSpace(projections, plane, xys =>
            {
                // With the N, E, Z constructor order, local X becomes E, local Y becomes N, and Z
                // is 0.
                onPlane.AddRange(xys.Select(l => new Coordinate(l.Y, l.X, 0)));
                return fitFunc(xys.Select(l => new XYR(l.X, l.Y)).ToList());
            }, out planeShape);
        }

        /// <summary>
        /// 点 p 沿向量方向移动 dis 后的新点
        /// </summary>
        public static Coordinate MovePointAlongVector(ICoordinate vector, ICoordinate p, double dis)
        {
            return GetCoordinateAlongVector(vector, p, dis);
        }

        /// <summary>
        /// 向量 v 在向量 onto 方向上的投影向量
        /// </summary>
        public static Coordinate GetVectorProjectsToVector(ICoordinate v, ICoordinate onto)
        {
            double len2 = DotProduct(onto, onto);
            // k = (v·onto) / |onto|², and a zero onto gives a zero vector instead of dividing by
            // zero. Example: v = (N3, E4, Z0) onto (N1, E0, Z0) gives (N3, E0, Z0).
            double k = len2 == 0 ? 0 : DotProduct(v, onto) / len2;
            return new Coordinate(onto.N * k, onto.E * k, onto.Z * k);
        }

        /// <summary>
        /// 向量在平面内的投影向量
        /// </summary>
        public static Coordinate GetVectorProjection(FlatSurfaceParmeties plane, ICoordinate vector)
        {
            var normal = plane.GetNormal();
            var vn = GetVectorProjectsToVector(vector, normal);
            // Subtracting the part along the normal leaves the in-plane part of the vector.
            return new Coordinate(vector.N - vn.N, vector.E - vn.E, vector.Z - vn.Z);
        }

        /// <summary>
        /// 平面法向量在水平面(XY)上的投影向量
        /// </summary>
        public static Coordinate GetNormalVectorXYProjectionVector(FlatSurfaceParmeties plane)
        {
            // In the plane equation A pairs with E and B with N, hence N = B and E = A.
            return new Coordinate(plane.B, plane.A, 0);
        }

        /// <summary>
        /// 平面与水平面 Z=0 的交线 N = k·E + b
        /// </summary>
        public static void GetLineOfPlaneOnXYPlane(FlatSurfaceParmeties plane, out double k, out double b)
        {
            // This comes from A·E + B·N + D = 0 at Z = 0. When B is 0 the trace is a line of
            // constant E, and these divisions give infinity or NaN.
            k = -plane.A / plane.B;
            b = -plane.D / plane.B;
        }

        /// <summary>
        /// 点 p 沿向量方向移到水平面 Z=0 上
        /// </summary>
        public static Coordinate GetCoordinateAlongVectorOnXYPlane(ICoordinate vector, ICoordinate p)
        {
            // t solves p.Z + t·vector.Z = 0, so p at Z = 10 with vector Z = −2 gives t = 5. A
            // vector with Z = 0 divides by zero and yields infinity or NaN.
            double t = -p.Z / vector.Z;
            return new Coordinate(p.N + vector.N * t, p.E + vector.E * t, 0);
        }
        #endregion

        /// <summary>
        /// 两个平面的内夹角（度）：各自的法向取向对方点集的一侧，内夹角为 180° 减去两法向的夹角
        /// </summary>
        public static double GetInnerAngle(FlatSurfaceParmeties plane1, FlatSurfaceParmeties plane2, IEnumerable<ICoordinate> points1, IEnumerable<ICoordinate> points2)
        {
            Coordinate n1 = OrientNormal(plane1, points2);
            Coordinate n2 = OrientNormal(plane2, points1);
            return 180 - GetAngleBetweenTwoVector(n1, n2);
        }

        private static Coordinate OrientNormal(FlatSurfaceParmeties plane, IEnumerable<ICoordinate> otherPoints)
        {
            var n = plane.GetNormal();
            var ps = otherPoints.ToList();
            // With no points to aim at, the normal is returned as GetNormal gives it.
            if (ps.Count == 0) return n;
            var c = new Coordinate(ps.Average(p => p.N), ps.Average(p => p.E), ps.Average(p => p.Z));
            // side is the plane equation evaluated at the other set's centroid; a negative value
            // flips the normal, while 0 (centroid on the plane) keeps it.
            double side = plane.A * c.E + plane.B * c.N + plane.C * c.Z + plane.D;
            return side < 0 ? new Coordinate(-n.N, -n.E, -n.Z) : n;
        }

        /// <summary>
        /// 按点的间距给出合适的点符号大小：各点到最近点距离的平均值的一半；给出 maxSize 时不超过它
        /// </summary>
        public static double GetFittestPointSize(this IEnumerable<IXY> points, double? maxSize = null)
        {
            var ps = points.ToList();
            double size = 1;
            if (ps.Count > 1)
            {
                double sum = 0;
                for (int i = 0; i < ps.Count; i++)
                {
                    double min = double.MaxValue;
                    for (int j = 0; j < ps.Count; j++)
                    {
                        if (i == j) continue;
                        double d = GetDistance(ps[i].X, ps[i].Y, ps[j].X, ps[j].Y);
                        // d > 0 skips points at the same location, so duplicates do not force a
                        // zero nearest distance.
                        if (d > 0 && d < min) min = d;
                    }
                    // A point with no neighbour at a positive distance adds nothing but still
                    // counts in the average below.
                    if (min != double.MaxValue) sum += min;
                }
                // Example: points at X = 0, 1, 3 (Y = 0) have nearest distances 1, 1 and 2,
                // average 4/3 and size 2/3. A single point, or points that all coincide, keep the
                // default size of 1.
                double avg = sum / ps.Count;
                if (avg > 0) size = avg / 2;
            }
            return maxSize.HasValue ? Math.Min(size, maxSize.Value) : size;
        }

        #region 局部坐标
        /// <summary>
        /// 世界坐标(x,y,z)在坐标系 coorsSys 中的局部坐标
        /// </summary>
        public static T GetLocalCoord<T>(double x, double y, double z, TMOSCoorsSys coorsSys) where T : IXYZ, new()
        {
            var (lx, ly, lz) = GetLocalCoord(x, y, z, coorsSys);
            return new T { X = lx, Y = ly, Z = lz };
        }

        public static (double X, double Y, double Z) GetLocalCoord(IXYZ p, TMOSCoorsSys coorsSys)
        {
            return GetLocalCoord(p.X, p.Y, p.Z, coorsSys);
        }

        private static (double X, double Y, double Z) GetLocalCoord(double x, double y, double z, TMOSCoorsSys coorsSys)
        {
            double dx = x - coorsSys.Origin.X, dy = y - coorsSys.Origin.Y, dz = z - coorsSys.Origin.Z;
            // Each value is the dot product of the offset from Origin with one axis vector; these
            // are true frame coordinates when the three axes have unit length and are mutually
            // perpendicular.
            return (
                DotProduct(dx, dy, dz, coorsSys.XAxisVector.X, coorsSys.XAxisVector.Y, coorsSys.XAxisVector.Z),
                DotProduct(dx, dy, dz, coorsSys.YAxisVector.X, coorsSys.YAxisVector.Y, coorsSys.YAxisVector.Z),
                DotProduct(dx, dy, dz, coorsSys.ZAxisVector.X, coorsSys.ZAxisVector.Y, coorsSys.ZAxisVector.Z));
        }
        #endregion
    }
}
