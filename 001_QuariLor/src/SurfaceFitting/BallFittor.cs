/*
 * Fits a sphere to 3D points through the iterative least-squares filter it derives from. The
 * constructors plug in a fit delegate and a residual delegate, and callers run IterationSolve on
 * XYZ points to get a BallParmeter with a centre and a radius. The fit takes one of two routes by
 * point count: exactly three points are fitted as a circle in their own plane, and four or more go
 * to a full sphere fit. Test builds noisy points around a known centre and asserts on the fitted
 * centre's N.
 */
using MathNet.Numerics.Distributions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace QuariLor.SurfaceFitting
{
    public class BallFittor : LQFilter<XYZ, BallParmeter>
    {
        /// <summary>
        /// Both constructors hook in the same two delegates and differ only in whether filter
        /// settings from an LQFitArgs reach the base.
        /// </summary>
        public BallFittor():base()
        {
            this.FitFunc = fitFunc;
            this.GetResidualFunc = GetRadius;
        }

        public BallFittor(LQFitArgs lQFitArgs) :base(lQFitArgs)
        {
            this.FitFunc = fitFunc;
            this.GetResidualFunc = GetRadius;
        }

        private CommonExecuteResult<BallParmeter> fitFunc(List<XYZ> coords)
        {
            if (coords.Count < 3)
            {
                return new CommonExecuteResult<BallParmeter>(new Exception("点数不能少于3个"));
            }
            // Three points fix a circle but not a sphere, so they are moved into a local frame
            // built by GetBestCoorsSys and fitted as a circle on their local X and Y; that
            // circle's centre and radius become the ball's.
            if (coords.Count == 3)
            {
                var coordSysResult = MathTool.GetBestCoorsSys(coords.ToList<ICoordinate>());
                if (coordSysResult.IsSuccess == false)
                {
                    return new CommonExecuteResult<BallParmeter>(coordSysResult.InnerException);
                }
                var fmosCoordSys = coordSysResult.Content;
                var newXYZs = coords.Select(t => t.GetLocalCoord(fmosCoordSys)).ToList();
                var lqRes = MathTool.GetLqCircle(newXYZs.Select(t => t.X).ToArray(), newXYZs.Select(t => t.Y).ToArray(), out double cx, out double cy, out double r);
                if (lqRes.IsSuccess == false)
                {
                    return new CommonExecuteResult<BallParmeter>(lqRes.InnerException);
                }
                // The centre is built from the local circle coordinates, then mapped back to the
                // input frame with the same coordinate system that localised the points.
                XYZ centerP = new XYZ(cx, cy);
                centerP = centerP.ConvertBack(fmosCoordSys);
                return new CommonExecuteResult<BallParmeter>(new BallParmeter
                {
                    Center = centerP,
                    Radius = r,
                });
            }
            // Four or more points go to the least-squares sphere fit; the 1296-point grid in Test
            // lands here.
            var res = MathTool.GetLqBall(coords.ToArray<ICoordinate>(), out Coordinate center, out double radius);
            if (res.IsSuccess == false)
            {
                return new CommonExecuteResult<BallParmeter>(res.InnerException);
            }
            return new CommonExecuteResult<BallParmeter>(new BallParmeter
            {
                Center = new XYZ(center),
                Radius = radius,
            });
        }
        /// <summary>
        /// The residual of a point is whatever BallParmeter.GetResidual returns for this ball.
        /// </summary>
        private double GetRadius(XYZ p, BallParmeter ball)
        {
            return ball.GetResidual(p);
        }

        public static void Test()
        {
            List<Coordinate> ds = new List<Coordinate>();
            var r = 2;
            var c = new BaseStData { N = 1, E = 1, Z = 1, };
            // 36 × 36 loop steps of 10 give 1296 points at radius 2, each radius disturbed by
            // GetRandomError(0.03), around the centre (1, 1, 1).
            for (int i = 0; i < 360; i += 10)
            {
                for (int j = 0; j < 360; j += 10)
                {
                    var rd = r + MathTool.GetRandomError(0.03);
                   
                    Coordinate centerP = new Coordinate();
                    AngCoordCaculater.CulCoordinate(centerP, 0, rd, i, j, c);
                    ds.Add(centerP);
                }
            }
            var fittor = new BallFittor();
            var res = fittor.IterationSolve(ds.Select(t => new XYZ(t)).ToList());
            Debug.Assert(Math.Abs(res.Content.Center.N - c.N) < 0.03);


            ds.Clear();
            double d = 0.03;
            //d 区域的角度
            var angD = d / (Math.PI * 2 * r) * 360;
            // Three points at 0, 120 and 240 near the 90 angle; with exactly three points fitFunc
            // takes the circle route.
            for (int i = 0; i < 3; i ++)
            {
                var jj = 90 + MathTool.GetRandomError(angD);
                var ii = i * 360 / 3;
                var rd = r + MathTool.GetRandomError(d);
                Coordinate centerP = new Coordinate();
                AngCoordCaculater.CulCoordinate(centerP, 0, rd, ii, jj, c);
                ds.Add(centerP);
            }
            res = fittor.IterationSolve(ds.Select(t => new XYZ(t)).ToList());
            Debug.Assert(Math.Abs(res.Content.Center.N - c.N) < 0.03);
        }
    }
}
