/*
 * Fits a pipe (a point on its axis, the axis direction and the radius) to 3D points by nonlinear
 * least squares. TunnelLeastSquare first calls Normalization, which moves the points into a local
 * frame centred on their centroid and turned relative to a rough axis direction. GetX0R0 then
 * gives a starting axis point and radius by projecting the points onto a cross-section plane and
 * fitting a circle. A Gauss-Newton loop refines seven parameters, and Recover maps the axis point
 * and direction back to input coordinates. Failures at each stage come back as a failed
 * CommonExecuteResult, not as a thrown exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using QuariLor.Geometry;
using QuariLor.SurfaceFitting;

namespace QuariLor
{
    public class CylinderFitter
    {
        /// <summary>
        /// Estimates a rough line direction through the points with LineSolver; any exception from
        /// the estimate becomes a false return with a null vector, so callers must check the result
        /// before using the vector.
        /// </summary>
        public static bool InitialDirVector(IEnumerable<XYZ> points, out Coordinate vector)
        {
            var ls = new LineSolver();
            try
            {
                ls.Estimate(points.Select(t => new XYZ(t.X, t.Y, t.Z)).ToList());
                vector = new QuariLor.Coordinate(ls.j, ls.i, ls.k);
                return true;
            }
            catch (Exception)
            {
                vector = null;
                return false;
            }
        }

        /// <summary>
        /// 最小二乘拟合管道参数
        /// </summary>
        /// <param name="cpoints">点</param>
        /// <param name="maxIterations">最大迭代次数</param>
        /// <returns>拟合好的管道参数，无法求解则返回失败结果</returns>
        public static CommonExecuteResult<T> TunnelLeastSquare<T>(IEnumerable<ICoordinate> cpoints, int maxIterations = 50)
            where T : Tunnel, new()
        {
            var result = new T();
            // Three points is the minimum because the starting estimate fits a circle to the
            // projected points.
            if (cpoints.Count() < 3) return new CommonExecuteResult<T>(new Exception("点数不能少于3个"));
            var r = Normalization(cpoints, out var TMOSSys);
            if (!r.IsSuccess) return new CommonExecuteResult<T>(r.InnerException);
            // The direction is estimated again on the normalized points, so it is in the local
            // frame like every later value.
            InitialDirVector(r.Content, out var dirVector);
            var r1 = GetX0R0(r.Content, new XYZ(dirVector));
            if (!r1.IsSuccess) return new CommonExecuteResult<T>(r1.InnerException);
            var mosPutFinal = r.Content;
            #region 迭代

            result = new T();

            result.Start.E = r1.Content[0];
            result.Start.N = r1.Content[1];
            result.Start.Z = r1.Content[2];
            result.DirectionVector.E = dirVector.E;
            result.DirectionVector.N = dirVector.N;
            result.DirectionVector.Z = dirVector.Z;
            result.Radius = r1.Content[3];

            //要估计的7个参数
            //起点
            //方向
            //半径
            var X = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Sparse(7, 1);
            //参数的改正数
            var dx = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Sparse(7, 1);
            // X starts at zero and dx holds the starting estimate, so the first X = X + dx in the
            // loop loads the initial guess; after that dx holds solved corrections.
            dx[0, 0] = result.Start.E;
            dx[1, 0] = result.Start.N;
            dx[2, 0] = result.Start.Z;
            dx[3, 0] = result.DirectionVector.E;
            dx[4, 0] = result.DirectionVector.N;
            dx[5, 0] = result.DirectionVector.Z;
            dx[6, 0] = result.Radius;

            var count = 0;
            // The count == 0 test forces one pass before convergence is tested; only the radius
            // correction is compared, against 0.001 in local units.
            while (count == 0 || System.Math.Abs(dx[6, 0]) > 0.001)
            {
                // With the default of 50, solves run for count 0 through 50 before the loop stops.
                if (count > maxIterations) break;
                X = X + dx;
                var x0 = X[0, 0];
                var y0 = X[1, 0];
                var z0 = X[2, 0];
                var f = X[3, 0];
                var m = X[4, 0];
                var l = X[5, 0];
                var R = X[6, 0];

                var point_count = mosPutFinal.Count();

                MathNet.Numerics.LinearAlgebra.Matrix<double> B = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Sparse(point_count, 7);
                MathNet.Numerics.LinearAlgebra.Matrix<double> BT = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Sparse(7, point_count);
                MathNet.Numerics.LinearAlgebra.Matrix<double> L = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Sparse(point_count, 1);

                int k0 = 0;

                foreach (var point in mosPutFinal)
                {
                    var x = point.X;
                    var y = point.Y;
                    var z = point.Z;

                    // residual l
                    var residual = System.Math.Pow(x - x0, 2) + System.Math.Pow(y - y0, 2) + System.Math.Pow(z - z0, 2) -
                                   System.Math.Pow(f * (x - x0) + m * (y - y0) + l * (z - z0), 2) - R * R;
                    // The residual is |p - p0|² minus the squared projection of p - p0 on (f, m,
                    // l) minus R², which is the squared distance to the axis minus R² when (f, m,
                    // l) has unit length; L stores its negative so the solved dx drives it toward
                    // zero.
                    L[k0, 0] = -residual;
                    // dres/dx0
                    B[k0, 0] = (f * (f * (x - x0) + m * (y - y0) + l * (z - z0)) - (x - x0)) * 2;
                    // dres/dy0
                    B[k0, 1] = (m * (f * (x - x0) + m * (y - y0) + l * (z - z0)) - (y - y0)) * 2;
                    // dres/dz0
                    B[k0, 2] = (l * (f * (x - x0) + m * (y - y0) + l * (z - z0)) - (z - z0)) * 2;
                    // dres/df
                    B[k0, 3] = -(f * (x - x0) + m * (y - y0) + l * (z - z0)) * (x - x0) * 2;
                    // dres/dm
                    B[k0, 4] = -(f * (x - x0) + m * (y - y0) + l * (z - z0)) * (y - y0) * 2;
                    // dres/dl
                    B[k0, 5] = -(f * (x - x0) + m * (y - y0) + l * (z - z0)) * (z - z0) * 2;
                    // dres/dR
                    B[k0, 6] = -2 * R;

                    k0 = k0 + 1;
                }

                // B has one row of partial derivatives per point and seven columns in the order
                // x0, y0, z0, f, m, l, R.
                BT = B.Transpose();

                try
                {
                    // Gauss-Newton step: the normal equations (BᵀB)dx = BᵀL give the least-squares
                    // correction; any exception from the solve ends the fit with a failed result.
                    dx = (BT * B).Solve(BT * L);
                }
                catch (Exception e)
                {
                    return new CommonExecuteResult<T>(e);
                }

                count += 1;
            }

            #endregion
            result.Start.E = X[0, 0];
            result.Start.N = X[1, 0];
            result.Start.Z = X[2, 0];
            result.DirectionVector.E = X[3, 0];
            result.DirectionVector.N = X[4, 0];
            result.DirectionVector.Z = X[5, 0];
            // R enters the model only as R², so the solved value may come out negative; its
            // absolute value is the radius.
            result.Radius = System.Math.Abs(X[6, 0]);
            // Converts the local-frame axis point and direction back to input coordinates; the
            // radius is kept as fitted in the local frame.
            var recoverable = (TMOSSys != null);
            if (recoverable)
            {
                //center
                var center = MathTool.ToXYZArray(result.Start);
                //dir_vector
                var dir_vector = MathTool.ToXYZArray(result.DirectionVector);
                //还原场景坐标系
                Recover(TMOSSys, center, dir_vector);
                result.Start = new Coordinate(center);
                result.DirectionVector = new Coordinate(dir_vector);
            }


            // Success is judged only by the axis point being free of NaN; Content is set even when
            // IsSuccess is false.
            return new CommonExecuteResult<T>
            {
                Content = result,
                IsSuccess = !double.IsNaN(result.Start.E) && !double.IsNaN(result.Start.N) && !double.IsNaN(result.Start.Z),
            };
        }
        /// <summary>
        /// 还原场景坐标系
        /// </summary>
        /// <param name="TMOSSys"></param>
        /// <param name="center"></param>
        /// <param name="dirVector"></param>
        public static void Recover(TMOSCoorsSys TMOSSys, double[] center, double[] dirVector)
        {
            //center
            XYZ tmp = new XYZ(center);
            // The axis point is rotated back and then shifted by the frame origin, which is the
            // input centroid.
            tmp = tmp.LinearCombination(TMOSSys).Move(TMOSSys.Origin);
            center[0] = tmp.X;
            center[1] = tmp.Y;
            center[2] = tmp.Z;
            //dir_vector
            tmp = new XYZ(dirVector);
            // The direction is only rotated, never shifted, because it is a vector, not a
            // position; both results are written back into the caller's arrays.
            tmp = tmp.LinearCombination(TMOSSys);
            dirVector[0] = tmp.X;
            dirVector[1] = tmp.Y;
            dirVector[2] = tmp.Z;
        }

        /// <summary>
        /// 点集标准化
        /// 如果操作有效则返回经过转换的点集，输出标准化的经线坐标系，否则返回失败结果
        /// </summary>
        /// <param name="cpoints"></param>
        /// <param name="TMOSSys"></param>
        /// <returns></returns>
        public static CommonExecuteResult<List<XYZ>> Normalization(IEnumerable<ICoordinate> cpoints,
            out TMOSCoorsSys TMOSSys)
        {
            // Cleared first so every failed return leaves it null.
            TMOSSys = null;
            if (!InitialDirVector(cpoints.Select(t => new XYZ(t)), out Coordinate dirVector))
                return new CommonExecuteResult<List<XYZ>>(new Exception("拟合管道失败，不能在XOY上拟合直线"));
            // Flipping a downward direction describes the same line but keeps its angle to the
            // vertical at most 90.
            if (dirVector.Z < 0) dirVector = -1 * dirVector;
            var angleWithZ = VectorTool.GetAngleBetweenTwoVector(dirVector, new Coordinate(0, 0, 1));
            // The frame is turned by 45 minus that angle; an axis 30 from vertical gives a turn of
            // 15, in the angle units VectorTool uses.
            var angleToRotate = 45 - angleWithZ;
            // refAxis1 is perpendicular to the vertical and the axis, refAxis2 is perpendicular to
            // refAxis1 and the axis, and xAxis, perpendicular to both, lies along the axis, giving
            // three mutually perpendicular directions.
            var refAxis1 = new XYZ(0, 0, 1).CrossProduct(new XYZ(dirVector));
            var refAxis2 = refAxis1.CrossProduct(new XYZ(dirVector));
            var xAxis = refAxis2.CrossProduct(refAxis1);
            refAxis1 /= refAxis1.GetLenght();
            refAxis2 /= refAxis2.GetLenght();
            xAxis /= xAxis.GetLenght();
            //绕refAxis1旋转angleToRotate角度
            var refAxisArr1 = VectorTool.RotateAroundVector(refAxis2.ToXYZArray(), refAxis1.ToXYZArray(), angleToRotate);
            var xAxisArr = VectorTool.RotateAroundVector(xAxis.ToXYZArray(), refAxis1.ToXYZArray(), angleToRotate);
            // The local frame is centred at the centroid of the input points, with refAxis1 as Y
            // and the two turned vectors as X and Z.
            TMOSSys = new TMOSCoorsSys
            {
                Origin = new XYZ
                {
                    X = cpoints.Average(t => t.E),
                    Y = cpoints.Average(t => t.N),
                    Z = cpoints.Average(t => t.Z)
                },
                XAxisVector = new XYZ(refAxisArr1[0], refAxisArr1[1], refAxisArr1[2]),
                YAxisVector = refAxis1,
                ZAxisVector = new XYZ(xAxisArr[0], xAxisArr[1], xAxisArr[2])
            };
            // Each input point is expressed in that frame, keeping the input order.
            var xyzPoints = new List<XYZ>(cpoints.Count());
            foreach (var cp in cpoints)
            {
                XYZ tmpP = new XYZ(cp.E, cp.N, cp.Z);
                tmpP = tmpP.GetLocalCoord(TMOSSys);
                xyzPoints.Add(new XYZ(tmpP.X, tmpP.Y, tmpP.Z));
            }
            return new CommonExecuteResult<List<XYZ>>(xyzPoints);
        }

        /// <summary>
        /// 获取x0,y0,z0,R
        /// </summary>
        /// <param name="points"></param>
        /// <param name="normalVector"></param>
        /// <returns></returns>
        public static CommonExecuteResult<double[]> GetX0R0(List<XYZ> points, XYZ normalVector)
        {
            // The centroid seeds the axis point and the radius starts at 0 until the circle fit
            // replaces both.
            double[] X = new double[4]
            {
                points.Average(s => s.X),
                points.Average(s => s.Y),
                points.Average(s => s.Z),
                0,
            };
            FlatSurfaceParmeties surParaemeters = new FlatSurfaceParmeties
            {
                A = normalVector.X,
                B = normalVector.Y,
                C = normalVector.Z
            };
            // D makes the plane pass through the centroid, with normalVector as its normal.
            surParaemeters.D = -1 * (surParaemeters.A * X[0] + surParaemeters.B * X[1] + surParaemeters.C * X[2]);
            List<ICoordinate> points2D = new List<ICoordinate>(points.Count);
            foreach (var p in points)
            {
                // Projecting onto this cross-section plane turns the pipe's points into points
                // near a circle whose center lies on the axis and whose radius estimates R.
                points2D.Add((Coordinate)VectorTool.GetPointToPlaneProjection(surParaemeters,
                    new Coordinate(p)));
            }
            var circle3D = EllipseTool.GetCircle3D(points2D);
            if (circle3D.IsSuccess)
            {
                X[0] = circle3D.Content.Center.E;
                X[1] = circle3D.Content.Center.N;
                X[2] = circle3D.Content.Center.Z;
                X[3] = circle3D.Content.Radius;
                return new CommonExecuteResult<double[]>(X);
            }
            // If the circle fit fails, its exception is passed on.
            return new CommonExecuteResult<double[]>(circle3D.InnerException);
        }
    }
}
