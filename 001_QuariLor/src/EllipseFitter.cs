/*
 * Fits a conic to planar points by linear least squares and derives the ellipse centre, semi-axes
 * and long-axis angle. The EllipseTool methods turn that fit into points in the original frame, or
 * hand 3D circles and ellipses to other fitters. The core fit works on centroid-shifted
 * coordinates, so callers add CenterX and CenterY back to the fitted centre. GetEllipse2D and
 * AdjustEllipse take the larger of a and b as the semi-major axis and rotate by Angle to place the
 * axis ends.
 */
using MathNet.Numerics.LinearAlgebra;
using QuariLor.SurfaceFitting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor
{
    /// <summary>
    /// 平面椭圆的最小二乘拟合：x² + A·xy + B·y² + C·x + D·y + E = 0（坐标先减去重心 CenterX、CenterY）。
    /// </summary>
    public static class EllipseFitter
    {
        /// <summary>
        /// Returns a failed result with a message when there are fewer than five points, when the
        /// normal matrix is near-singular or when the conic is not an ellipse. Otherwise it returns
        /// the coefficients, the centre X,Y relative to the centroid, the semi-axes a and b, the
        /// long-axis Angle in degrees and per-point Errors.
        /// </summary>
        public static CommonExecuteResult<EllipseArgs> GetEllipseArgs(double[] xs, double[] ys)
        {
            int n = Math.Min(xs.Length, ys.Length);
            if (n < 5)
            {
                return new CommonExecuteResult<EllipseArgs>(new Exception("拟合椭圆的点数不能少于5个"));
            }
            double cx = xs.Take(n).Average(), cy = ys.Take(n).Average();
            var M = Matrix<double>.Build.Dense(n, 5);
            var L = Vector<double>.Build.Dense(n);
            for (int i = 0; i < n; i++)
            {
                double x = xs[i] - cx, y = ys[i] - cy;
                M[i, 0] = x * y;
                M[i, 1] = y * y;
                M[i, 2] = x;
                M[i, 3] = y;
                M[i, 4] = 1;
                // The x² coefficient is fixed to 1 and moved to the right-hand side, leaving five
                // unknowns, hence the five-point minimum.
                L[i] = -x * x;
            }
            var N = M.TransposeThisAndMultiply(M);
            if (Math.Abs(N.Determinant()) < 1e-20)
            {
                return new CommonExecuteResult<EllipseArgs>(new Exception("点位分布不能确定椭圆"));
            }
            var p = N.Solve(M.TransposeThisAndMultiply(L));
            var args = new EllipseArgs { A = p[0], B = p[1], C = p[2], D = p[3], E = p[4], CenterX = cx, CenterY = cy };
            // 椭圆判别：A² - 4B < 0
            if (args.A * args.A - 4 * args.B >= 0)
            {
                return new CommonExecuteResult<EllipseArgs>(new Exception("拟合结果不是椭圆"));
            }
            // 中心：偏导为零  2x + A·y + C = 0, A·x + 2B·y + D = 0
            double det = 4 * args.B - args.A * args.A;
            args.X = (args.A * args.D - 2 * args.B * args.C) / det;
            args.Y = (args.A * args.C - 2 * args.D) / det;
            // f0 is the conic's value at its centre; in principal axes through the centre the
            // equation becomes l1·u² + l2·v² = -f0, so each semi-axis is sqrt(-f0 / λ).
            double f0 = args.X * args.X + args.A * args.X * args.Y + args.B * args.Y * args.Y + args.C * args.X + args.D * args.Y + args.E;
            // 二次型 [[1, A/2], [A/2, B]] 的特征值
            double tr = 1 + args.B, dif = Math.Sqrt((1 - args.B) * (1 - args.B) + args.A * args.A);
            // l1 ≤ l2, so the a taken from l1 is the longer semi-axis. Example: x² + 4y² - 4 = 0
            // gives l1 = 1, l2 = 4, f0 = -4, so a = 2 and b = 1.
            double l1 = (tr - dif) / 2, l2 = (tr + dif) / 2;
            args.a = Math.Sqrt(-f0 / l1);
            args.b = Math.Sqrt(-f0 / l2);
            // 长轴方向（与 x 轴的夹角，度）
            args.Angle = MathTool.RadToDeg(0.5 * Math.Atan2(args.A, 1 - args.B)) + 90;
            // Residuals are evaluated on the same centroid-shifted coordinates that the fit used.
            args.Errors = Enumerable.Range(0, n).Select(i => args.GetResidualF0(xs[i] - cx, ys[i] - cy)).ToArray();
            return new CommonExecuteResult<EllipseArgs>(args);
        }

        public static bool GetEllipseArgs(double[] xs, double[] ys, out EllipseArgs args)
        {
            var res = GetEllipseArgs(xs, ys);
            args = res.Content;
            return res.IsSuccess;
        }
    }

    /// <summary>
    /// 圆与椭圆的拟合工具
    /// </summary>
    public static class EllipseTool
    {
        /// <summary>
        /// 空间圆：先拟合平面，再在平面内拟合圆
        /// </summary>
        public static CommonExecuteResult<Circle3D> GetCircle3D(IEnumerable<ICoordinate> coordinates)
        {
            var fittor = new CircleFittor() { MaxIterationTimes = 0 };
            return fittor.IterationSolve(coordinates.Select(t => new XYZ(t)).ToList());
        }

        /// <summary>
        /// 空间椭圆：点先转到最佳平面坐标系内拟合椭圆，再转回；needCalPlane 时同时给出点的拟合平面
        /// </summary>
        public static CommonExecuteResult<Ellipse3D> GetEllipse3D<T>(IEnumerable<T> coordinates, bool needSimulatePoint = false, bool needCalPlane = false) where T : ICoordinate
        {
            var coords = coordinates.Cast<ICoordinate>().ToList();
            var res = EllipseTool2.GetEllipse(coords, new LQFitArgs { MaxIterationTimes = 0 }, new LQFitArgs { MaxIterationTimes = 0 });
            if (!res.IsSuccess || !needCalPlane)
            {
                // A failed fit, or a request that needs no plane, returns the ellipse result
                // unchanged.
                return res;
            }
            var plane = FlatSurfaceFitterLS.GetPlaneParmeties(coords);
            if (!plane.IsSuccess)
            {
                // A failing plane fit turns the whole call into a failure even though the ellipse
                // was fitted.
                return new CommonExecuteResult<Ellipse3D>(plane.InnerException);
            }
            res.Content.SurfaceParmeter = plane.Content;
            return res;
        }

        /// <summary>
        /// 平面椭圆（E 为 x，N 为 y）；needSimulatePoint 时在椭圆上每 10° 取一个模拟点
        /// </summary>
        public static CommonExecuteResult<Ellipse2D<T>> GetEllipse2D<T>(IEnumerable<T> points, bool needSimulatePoint = false) where T : TwoDimCoordinate
        {
            var ps = points.ToList();
            var res = EllipseFitter.GetEllipseArgs(ps.Select(t => t.E).ToArray(), ps.Select(t => t.N).ToArray());
            if (!res.IsSuccess)
            {
                return new CommonExecuteResult<Ellipse2D<T>>(res.InnerException);
            }
            var e = res.Content;
            // The fitted centre is relative to the centroid, so the centroid is added back to
            // reach the original E and N.
            double ce = e.X + e.CenterX, cn = e.Y + e.CenterY;
            double ang = MathTool.DegToRad(e.Angle);
            double a = Math.Max(e.a, e.b), b = Math.Min(e.a, e.b);
            // At maps local coordinates (u along the long axis, v across it) into E, N by rotating
            // through Angle and then translating to the centre.
            TwoDimCoordinate At(double u, double v) => new TwoDimCoordinate
            {
                E = ce + u * Math.Cos(ang) - v * Math.Sin(ang),
                N = cn + u * Math.Sin(ang) + v * Math.Cos(ang),
            };
            var result = new Ellipse2D<T>
            {
                Center = new TwoDimCoordinate { E = ce, N = cn },
                LongAxisP1 = At(a, 0),
                LongAxisP2 = At(-a, 0),
                ShortAxisP1 = At(0, b),
                ShortAxisP2 = At(0, -b),
                ABCDEF = new double[] { 1, e.A, e.B, e.C, e.D, e.E },
            };
            result.UseToFitPoints.AddRange(ps);
            if (needSimulatePoint)
            {
                // 36 samples at parametric angles 0°, 10° … 350°, so the first point is not
                // repeated at the end.
                for (int i = 0; i < 36; i++)
                {
                    double t = MathTool.DegToRad(i * 10.0);
                    result.SimulatePoints.Add(At(a * Math.Cos(t), b * Math.Sin(t)));
                }
            }
            return new CommonExecuteResult<Ellipse2D<T>>(result);
        }

        /// <summary>
        /// 过断面点的空间圆，并在圆上从 PointOnCircle 起每隔 stepAngle 度取一个点（Content2）
        /// </summary>
        public static CommonExecuteResult<Circle3D, List<Coordinate>> GetCircle3D<T>(T[] points, double stepAngle) where T : ICoordinate
        {
            // A zero or negative step would keep the sampling loop below from ever ending, so it
            // is rejected first.
            if (stepAngle <= 0)
            {
                return new CommonExecuteResult<Circle3D, List<Coordinate>>() { InnerException = new Exception("角度间隔必须大于0") };
            }
            var res = GetCircle3D(points.Cast<ICoordinate>().ToList());
            if (!res.IsSuccess)
            {
                return new CommonExecuteResult<Circle3D, List<Coordinate>>() { InnerException = res.InnerException };
            }
            var circle = res.Content;
            var center = new XYZ(circle.Center);
            // u runs from the centre toward PointOnCircle, and v = normal × u lies in the circle's
            // plane perpendicular to u; together they form an in-plane basis, and sampling starts
            // at PointOnCircle.
            var u = (new XYZ(circle.PointOnCircle) - center).GetUintVector();
            var v = new XYZ(circle.NormalVector).CrossProduct(u).GetUintVector();
            double r = circle.Radius;
            var list = new List<Coordinate>();
            // Angles run from 0 up to but excluding 360. A step of 90 gives four points; a step of
            // 100 gives 0, 100, 200 and 300.
            for (double a = 0; a < 360; a += stepAngle)
            {
                double t = MathTool.DegToRad(a);
                list.Add(new Coordinate(center + u * (r * Math.Cos(t)) + v * (r * Math.Sin(t))));
            }
            return new CommonExecuteResult<Circle3D, List<Coordinate>>(circle, list);
        }

        /// <summary>
        /// 平面椭圆：中心、长轴两端点(cornerPoints)、短轴两端点(ellipsePoints)、平均半径
        /// </summary>
        public static bool AdjustEllipse(XY[] xys, out XY center, out XY[] cornerPoints, out XY[] ellipsePoints, out double radius)
        {
            // Outputs are reset first, so a failed fit leaves null arrays and a zero radius.
            center = null;
            cornerPoints = null;
            ellipsePoints = null;
            radius = 0;
            var res = EllipseFitter.GetEllipseArgs(xys.Select(t => t.X).ToArray(), xys.Select(t => t.Y).ToArray());
            if (!res.IsSuccess)
            {
                return false;
            }
            var e = res.Content;
            center = new XY(e.X + e.CenterX, e.Y + e.CenterY);
            double ang = MathTool.DegToRad(e.Angle);
            var u = new XY(Math.Cos(ang), Math.Sin(ang));
            var v = new XY(-Math.Sin(ang), Math.Cos(ang));
            double a = Math.Max(e.a, e.b), b = Math.Min(e.a, e.b);
            cornerPoints = new XY[] { center + u * a, center - u * a };
            ellipsePoints = new XY[] { center + v * b, center - v * b };
            // The radius is the mean of the semi-axes; for example, a = 5 and b = 3 give 4.
            radius = (a + b) / 2;
            return true;
        }
    }
}
