/*
 * Fits a circle in 3D space inside the iterative least-squares filter it derives from. First a
 * plane is fitted to the points with its own iterative flat filter, and the points are projected
 * onto it. Next the points are moved into a local frame, a 2D least-squares circle is fitted, and
 * its centre and one point on it are mapped back. The resulting Circle3D also keeps the plane, and
 * a point's residual is whatever Circle3D.GetResidual gives. Test checks the centre of a noisy
 * horizontal ring.
 */
using MathNet.Numerics.LinearAlgebra.Double.Factorization;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace QuariLor.SurfaceFitting
{
    public class CircleFittor : LQFilter<XYZ, Circle3D>
    {
        public CircleFittor() : base()
        {
            this.FitFunc = fitFunc;
            this.GetResidualFunc = GetRadius;
        }
        public CircleFittor(LQFitArgs lQFitArgs) : base(lQFitArgs)
        {
            this.FitFunc = fitFunc;
            this.GetResidualFunc = GetRadius;
        }

        double GetRadius(XYZ p, Circle3D circle3D)
        {
            Coordinate coords = new Coordinate(p);
            return circle3D.GetResidual(coords);
        }

        CommonExecuteResult<Circle3D> fitFunc(List<XYZ> coords)
        {

            // The plane filter is built with default settings, so this fitter's own LQFitArgs do
            // not reach the plane step.
            LQFilter<XYZ, FlatSurfaceParmeties> filter = new LQFilter<XYZ, FlatSurfaceParmeties>();
            filter.FitFunc = xyzs => FlatSurfaceFitterLS.GetPlaneParmeties(xyzs);
            filter.GetResidualFunc = (xyz, par) => par.GetResidual(xyz);
            CommonExecuteResult<FlatSurfaceParmeties> res = filter.IterationSolve(coords);
            if (res.IsSuccess == false)
            {
                return new CommonExecuteResult<Circle3D>(res.InnerException);
            }
            FlatSurfaceParmeties faceArgs = res.Content;

            // Projection onto the fitted plane puts the points into one plane, so the local
            // frame's X and Y carry the circle while the out-of-plane scatter is dropped.
            var newPs = coords.Select(t => VectorTool.GetPointToPlaneProjection(faceArgs, t));
            var coordSysResult = MathTool.GetBestCoorsSys(newPs.ToList<ICoordinate>());
            if (coordSysResult.IsSuccess == false)
            {
                return new CommonExecuteResult<Circle3D>(coordSysResult.InnerException);
            }
            var fmosCoordSys = coordSysResult.Content;

            var newXYZs = newPs.Select(t => t.GetLocalCoord(fmosCoordSys)).ToList();
            var lqRes = MathTool.GetLqCircle(newXYZs.Select(t => t.X).ToArray(), newXYZs.Select(t => t.Y).ToArray(), out double cx, out double cy, out double r);
            if (lqRes.IsSuccess == false)
            {
                return new CommonExecuteResult<Circle3D>(lqRes.InnerException);
            }
            XYZ centerP = new XYZ(cx, cy);
            // A point at distance r along the local X axis, on the circle in its plane; mapped
            // back, it gives the Circle3D a point on the circle alongside the centre.
            XYZ onP = new XYZ(cx + r, cy);
            centerP = centerP.ConvertBack(fmosCoordSys);
            onP = onP.ConvertBack(fmosCoordSys);
            return new CommonExecuteResult<Circle3D>(new Circle3D
            {
                SurfaceParmeties = faceArgs,
                Center = new Coordinate(centerP),
                PointOnCircle = new Coordinate(onP)
            });
        }

        public static void Test()
        {


            List<Coordinate> ds = new List<Coordinate>();
            var r = 2;
            var c = new BaseStData { N = 1, E = 1, Z = 1, };
            double d = 0.03;
            //d 区域的角度
            var angD = d / (Math.PI * 2 * r) * 360;
            // 36 points at 10-step angles, with the second angle near 90 and the radius disturbed
            // by GetRandomError(0.03), around the centre (1, 1, 1).
            for (int i = 0; i < 360; i += 10)
            {
                var jj = 90 + MathTool.GetRandomError(angD);
                var rd = r + MathTool.GetRandomError(d);
                Coordinate centerP = new Coordinate();
                AngCoordCaculater.CulCoordinate(centerP, 0, rd, i, jj, c);
                ds.Add(centerP);
            }
            var fittor = new CircleFittor();
            var res = fittor.IterationSolve(ds.Select(t => new XYZ(t)).ToList());
            Debug.Assert(Math.Abs(res.Content.Center.N - c.N) < 0.03);

        }
    }
}
