/*
 * Fits a 3D ellipse to scattered points in stages, each taking the previous stage's output. Points
 * go into a best-fit frame, are fitted with a plane and projected onto it, then get plane-local
 * coordinates from a second best-fit frame. A two-pass mean-circle filter drops the worst points
 * before an ellipse is fitted and refined by a residual-driven filter. A failure at any stage
 * returns a result carrying that stage's InnerException.
 */
using QuariLor.SurfaceFitting;

using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor
{
    public static class EllipseTool2
    {
        /// <summary>
        /// Centre is the mean of X and of Y, radius the mean distance to it; e.g. (1,0), (-1,0),
        /// (0,2), (0,-2) give centre (0,0) and radius 1.5.
        /// </summary>
        private static Tuple<XY, double> GetAvgR(List<XYZ> comps)
        {
            var centerX = MathNet.Numerics.Statistics.Statistics.Mean(comps.Select(t => t.X));
            var centerY = MathNet.Numerics.Statistics.Statistics.Mean(comps.Select(t => t.Y));
            var R = MathNet.Numerics.Statistics.Statistics.Mean(comps.Select(t => Math.Sqrt(Math.Pow(t.X - centerX, 2) + Math.Pow(t.Y - centerY, 2))));

            return new Tuple<XY, double>(new XY(centerX, centerY), R);
        }


        public static CommonExecuteResult<Ellipse3D> GetEllipse(List<ICoordinate> coordinates,LQFitArgs ellipseFitArgs,LQFitArgs planeFitArgs)
        {
            //将坐标转化到本地坐标系
            var bestSysResult = MathTool.GetBestCoorsSys(coordinates);
            if (!bestSysResult.IsSuccess)
            {
                return new CommonExecuteResult<Ellipse3D>(bestSysResult.InnerException);
            }

            List<ICoordinate> bestSysCoors = new List<ICoordinate>(coordinates.Count);

            foreach (var item in coordinates)
            {
                // Each point is expressed in the best-fit frame, then wrapped back into a
                // Coordinate for the plane fitter.
                var p= new XYZ(item);
                p= p.GetLocalCoord(bestSysResult.Content);
                bestSysCoors.Add(new Coordinate(p));
            }

            //拟合平面
            var planeResult = FlatSurfaceFitterLS.GetPlaneParmeties(bestSysCoors, planeFitArgs);
            if (!planeResult.IsSuccess)
            {
                return new CommonExecuteResult<Ellipse3D>(planeResult.InnerException);
            }

            //将各点投影到平面
            List<ICoordinate> projectedCoors = new List<ICoordinate>(coordinates.Count);
            foreach (var item in bestSysCoors)
            {
                projectedCoors.Add(VectorTool.ProjectTo<Coordinate>(item, planeResult.Content));
            }

            //建立局部坐标系XYZ，XY位于平面，原点与坐标系无关
            var planeSysResult = MathTool.GetBestCoorsSys(projectedCoors);
            if (!planeSysResult.IsSuccess)
            {
                return new CommonExecuteResult<Ellipse3D>(planeSysResult.InnerException);
            }

            //计算各点局部坐标
            List<XYZ> localCoors = new List<XYZ>(projectedCoors.Count);
            foreach (var coor in projectedCoors)
            {
                localCoors.Add(coor.GetLocalCoord<XYZ>(planeSysResult.Content));
            }

            //迭代求最佳拟合圆，剔除最差点
            LQFilter<XYZ, Tuple<XY, double>> lqFilter = new LQFilter<XYZ, Tuple<XY, double>>();
            lqFilter.MaxIterationTimes = 2;
            lqFilter.FitFunc = delegate (List<XYZ> comps)
            {
                return new CommonExecuteResult<Tuple<XY, double>>(GetAvgR(comps));
            };
            // Signed residual: distance from the mean centre minus the mean radius, positive
            // outside the circle and negative inside.
            lqFilter.GetResidualFunc = delegate (XYZ point, Tuple<XY, double> p)
            {
                return Math.Sqrt(Math.Pow(point.X - p.Item1.X, 2) + Math.Pow(point.Y - p.Item1.Y, 2)) - p.Item2;
            };
            // The first guess is the mean circle over all points; the points the filter lists in
            // HotPixels are then removed before the ellipse fit.
            lqFilter.IterationSolve(GetAvgR(localCoors), localCoors);
            foreach (var item in lqFilter.HotPixels)
            {
                localCoors.Remove(item);
            }

            //初始化拟合椭圆
            var ellipseFitResult = EllipseFitter.GetEllipseArgs(localCoors.Select(t => t.X).ToArray(), localCoors.Select(t => t.Y).ToArray());
            if (!ellipseFitResult.IsSuccess)
            {
                return new CommonExecuteResult<Ellipse3D>(ellipseFitResult.InnerException);
            }

            //迭代拟合椭圆 ，剔除残差较大点
            LQFilter<XYZ, EllipseArgs> lqFilter2 = new LQFilter<XYZ, EllipseArgs>(ellipseFitArgs);
            // Refits the conic to whatever subset the filter keeps; the filter itself is set up
            // from ellipseFitArgs.
            lqFilter2.FitFunc = delegate (List<XYZ> comps)
            {
                return EllipseFitter.GetEllipseArgs(comps.Select(t => t.X).ToArray(), comps.Select(t => t.Y).ToArray());
            };
            lqFilter2.GetResidualFunc = delegate (XYZ d, EllipseArgs args)
            {
                // Distance to the conic measured along the line from the args' X, Y point; a point
                // with no crossing scores double.MaxValue.
                return args.GetResidualF0(d.X, d.Y);
            };
            // args2 is the final conic from the filter, still in plane-local coordinates.
            var args2 = lqFilter2.IterationSolve(ellipseFitResult.Content, localCoors);


            // Transforms are undone in reverse order: planeSysResult is applied inside GetEllipse3DF0,
            // bestSysResult here.
            var resultEllipse = args2.GetEllipse3DF0(planeSysResult.Content).ConvertBack(bestSysResult.Content);

            return new CommonExecuteResult<Ellipse3D>(resultEllipse);
        }
    }
}
