/*
 * Fits a plane to a set of points by least squares. GetParmeter solves the constant-term form with
 * a QR decomposition and falls back to the single-argument GetPlaneParmeties, which covers too few
 * points, exactly three points and the general case. GetFlatSurfaceParmeter passes the public
 * filter settings to an LQFilter. That filter starts from the same plain fit and uses it again for
 * each refit, so RemoveNoise, TimesOfResidualMeanErrorFilt and MinimumResidual act only through
 * the filter.
 */
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.SurfaceFitting
{
    /// <summary>
    /// 平均面拟合器
    /// </summary>
    public class FlatSurfaceFitterLS : BaseFlatSurfaceFitter, ILQSurfaceFitter
    {
        /// <summary>
        /// When false the filter gets MaxIterationTimes 0, and when true it gets 10.
        /// </summary>
        public bool RemoveNoise { get; set; } = false;

        /// <summary>
        /// Passed to the filter as its multiple of the residual mean error.
        /// </summary>
        public int TimesOfResidualMeanErrorFilt { get; set; } = 2;

        /// <summary>
        /// Passed to the filter as ResidualThresHold.
        /// </summary>
        public double MinimumResidual { get; set; } = 1;

        public FlatSurfaceFitterLS()
        {
            // Three is the fewest points GetPlaneParmeties can fit; with fewer it returns a failed
            // result.
            this.MinSampleCount = 3;
        }


        public CommonExecuteResult<ISurfaceParmeter> GetParmeter<T>(IEnumerable<T> samplePoints) where T : ICoordinate
        {
            // The plane model of the local surface fits: more than three points are fitted by least
            // squares as z = aE + bN + d (C = -1), a form with a constant term. The local fits
            // (EffectRadiusLQCurveSurfaceFitter, SurfaceFittingAdjustor) move their samples to
            // their centroid, and a plane through the origin is one ax+by+cz+1=0 cannot hold.
            if (samplePoints.Count() > 3)
            {
                // QR gives the least squares solution of the overdetermined system without forming
                // normal equations; v[0], v[1] and v[2] are the slope along E, the slope along N
                // and the intercept.
                var v = Matrix<double>.Build.DenseOfRowArrays(samplePoints.Select(t => new[] { t.E, t.N, 1.0 }))
                    .QR().Solve(Vector<double>.Build.DenseOfEnumerable(samplePoints.Select(t => t.Z)));
                return new CommonExecuteResult<ISurfaceParmeter>(new FlatSurfaceParmeties { A = v[0], B = v[1], C = -1, D = v[2] });
            }
            // With three or fewer points the result is copied field by field, because its content
            // type differs from the ISurfaceParmeter result returned here.
            var res = GetPlaneParmeties(samplePoints);

            return new CommonExecuteResult<ISurfaceParmeter>()
            {
                Content = res.Content,
                InnerException = res.InnerException,
                IsSuccess = res.IsSuccess
            };
        }



        public override CommonExecuteResult<FlatSurfaceParmeties> GetFlatSurfaceParmeter<T>(IEnumerable<T> coordinates)
        {
            return GetPlaneParmeties(coordinates, new LQFitArgs()
            {
                TimesOfResidualMeanErrorFilt = this.TimesOfResidualMeanErrorFilt,
                ResidualThresHold = this.MinimumResidual,
                MaxIterationTimes = RemoveNoise ? 10 : 0
            });
        }

        /// <summary>
        /// 使用平均面拟合做迭代计算,拟合一个最符合传入坐标集的平面参数,可自选降噪
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="coordinates"></param>
        /// <param name="lQFitArgs"></param>
        /// <returns></returns>
        public static CommonExecuteResult<FlatSurfaceParmeties> GetPlaneParmeties<T>(IEnumerable<T> coordinates, LQFitArgs lQFitArgs) where T : ICoordinate
        {
            var samples = coordinates.ToList();

            //初次拟合
            var orglSurface = GetPlaneParmeties(coordinates);
            // A failed first fit, such as one with fewer than three points, is returned as is, and
            // the filter never runs.
            if (!orglSurface.IsSuccess)
            {
                return orglSurface;
            }

            // The filter is given the plain fit as FitFunc for each refit and the point-to-plane
            // distance as the residual of each sample.
            var filter = new LQFilter<T, FlatSurfaceParmeties>()
            {
                ResidualThresHold = lQFitArgs.ResidualThresHold,
                TimesOfResidualMeanErrorFilt = lQFitArgs.TimesOfResidualMeanErrorFilt,
                MaxIterationTimes = lQFitArgs.MaxIterationTimes,
                MaxTimesOfMeanErrorDiff = lQFitArgs.MaxTimesOfMeanErrorDiff,

                FitFunc = GetPlaneParmeties<T>,
                GetResidualFunc = VectorTool.DistPt2Panel<T>
            };

            // IterationSolve starts from the first fit and works on the materialised list of
            // samples.
            return new CommonExecuteResult<FlatSurfaceParmeties>(filter.IterationSolve(orglSurface.Content, samples));

        }
        public static void TestGetPlaneParmeties()
        {
            var rawList = new List<Coordinate>()
            {
                new Coordinate(1200,0,-10).ExchangeNE()/1000,
                new Coordinate(0,1195,0).ExchangeNE()/1000,
                new Coordinate(-1198,0,10).ExchangeNE()/1000,
                new Coordinate(0,-1201,0).ExchangeNE()/1000
            };

            var res = GetPlaneParmeties(rawList);
        }

        /// <summary>
        /// 使用平均面拟合法,拟合一个最符合传入坐标集的平面参数
        /// 用最小二乘法求出一个平面 ax+by+cz+1=0，且这个平面与给点的三维坐标系中的点的距离平方和最小
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="coordinates"></param>
        /// <returns></returns>
        public static CommonExecuteResult<FlatSurfaceParmeties> GetPlaneParmeties<T>(IEnumerable<T> coordinates) where T : ICoordinate
        {

            //传入的点不到3个则不能算
            if (coordinates.Count() < 3)
            {
                // Fewer than three points cannot fix a plane, so a failed result carries the
                // message instead of an exception.
                return new CommonExecuteResult<FlatSurfaceParmeties>().SetInnerExecption("数据量少于3");
            }


            //点等于3个的时候法向量直接用叉乘即可
            else if (coordinates.Count() == 3)
            {
                var p1 = coordinates.ElementAt(0);
                var p2 = coordinates.ElementAt(1);
                var p3 = coordinates.ElementAt(2);

                var v1p2p1 = new Coordinate(p2.N - p1.N, p2.E - p1.E, p2.Z - p1.Z);

                var v1p3p1 = new Coordinate(p3.N - p1.N, p3.E - p1.E, p3.Z - p1.Z);

                // The cross product of the two edge vectors from p1 gives the normal of the plane
                // through all three points.
                var normal = VectorTool.CrossProduct(v1p3p1, v1p2p1);

                // d is the normal dotted with p1, so D = -d makes p1, and with it p2 and p3,
                // satisfy AE + BN + CZ + D = 0.
                var d = normal.N*p1.N + normal.E*p1.E + normal.Z*p1.Z;

                var result = new FlatSurfaceParmeties()
                {
                    A = normal.E,
                    B = normal.N,
                    C = normal.Z,
                    D = -1 * d
                };
                return new CommonExecuteResult<FlatSurfaceParmeties>(result);
            }
            else
            {

                //所有的离散点如果高程相同,需做特殊处理

                var avgZ = coordinates.Average(t => t.Z);

                // If every Z equals the mean, the points lie on a horizontal plane, written as Z -
                // z0 = 0. When z0 is 0, the Z column of the matrix below is all zeros and the
                // normal matrix would be singular.
                if (coordinates.Sum(t=>Math.Abs(t.Z - avgZ)) == 0)
                {
                    var result = new FlatSurfaceParmeties() { A = 0, B= 0,C = 1};

                    result.D = (-1) * coordinates.First().Z;

                    return new CommonExecuteResult<FlatSurfaceParmeties>(result);
                }

                //点数多的时候用方程组求解
                var pointCount = coordinates.Count();

                //传入数值的矩阵
                var valueMtx = Matrix<double>.Build.Dense(pointCount, 3);
                //一个结果值的列向量
                var resultMtx = Matrix<double>.Build.Dense(pointCount, 1);

                // Each row holds the (E, N, Z) of one point with a target of -1, so the unknowns
                // (a, b, c) satisfy aE + bN + cZ = -1 in the least squares sense.
                var index = 0;
                foreach (var coordinate in coordinates)
                {
                    resultMtx[index, 0] = -1.0;

                    valueMtx[index, 0] = coordinate.E;
                    valueMtx[index, 1] = coordinate.N;
                    valueMtx[index, 2] = coordinate.Z;

                    index++;
                }

                // Multiplying by the transpose forms the 3 by 3 normal equations, X transpose X
                // times p equals X transpose times the -1 column. Their solution minimises the
                // squared values of aE + bN + cZ + 1.
                var valueMtxT = valueMtx.Transpose();

                var A = valueMtxT * valueMtx;

                var B = valueMtxT * resultMtx;

                try
                {
                    var res = A.Solve(B);

                    var parmeters = new FlatSurfaceParmeties();

                    parmeters.A = res[0, 0];
                    parmeters.B = res[1, 0];
                    parmeters.C = res[2, 0];
                    // D is 1 because the constant was moved to the right side as -1; a plane Z = 2
                    // would come out as a = b = 0, c = -0.5, since -0.5 · 2 + 1 = 0.
                    parmeters.D = 1;

                    return new CommonExecuteResult<FlatSurfaceParmeties>(parmeters);
                }
                catch(Exception ex)
                {
                    // Any exception from the solve is returned inside a failed result, so callers
                    // check IsSuccess rather than catching.
                    return new CommonExecuteResult<FlatSurfaceParmeties>().SetInnerExecption(ex);
                }
            }
        }


    }
}
