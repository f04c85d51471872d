/*
 * Finds a plane through three of the given points that enough of the points lie close to.
 * RANSACFlatSurfaceFitter supplies the plane, residual and sample-size hooks of the generic RANSAC
 * base. FlatSurfaceFitterRANSAC walks point triples itself. By default it shuffles the points and
 * returns the first plane that enough points fit. With CompleteTraversal it scores every triple
 * and keeps the best one. Each call resets IterationsTimes and HotPixelCount, so their values
 * describe only the latest call.
 */
using System;
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra.Double;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;

namespace QuariLor.SurfaceFitting
{
    public class RANSACFlatSurfaceFitter : RANSAC<FlatSurfaceParmeties, ICoordinate>
    {
        protected override FlatSurfaceParmeties GetArgs(int[] indexs, IList<ICoordinate> samples)
        {
            // The base supplies the indices of the drawn samples, and the first three define the
            // plane.
            return new FlatSurfaceParmeties(samples[indexs[0]], samples[indexs[1]], samples[indexs[2]]);
        }

        protected override double GetResidual(FlatSurfaceParmeties args, ICoordinate sample)
        {
            return args.GetResidual(sample);
        }

        /// <summary>
        /// Three points is the fewest that fix a plane.
        /// </summary>
        protected override int MinSamplesCount { get; } = 3;
    }

    /// <summary>
    /// 平面拟合器（随机抽样一致）
    /// </summary>
    public class FlatSurfaceFitterRANSAC : BaseFlatSurfaceFitter
    {




        /// <summary>
        /// 是否进行完全遍历，默认为false
        /// </summary>
        public bool CompleteTraversal { get => completeTraversal; set => completeTraversal = value; }
        /// <summary>
        /// 平面点的百分比，默认为60%
        /// </summary>
        public double PercentageOfPlanePoints { get => percentageOfPlanePoints; set => percentageOfPlanePoints = value; }
        /// <summary>
        /// 平面容许的残差,该值不能小于0,默认为0.01m
        /// </summary>
        public double PlanePermissibleError { get => planePermissibleError; set => planePermissibleError = value; }


        /// <summary>
        /// 从给定坐标集中拟合出一个最吻合的平面
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="inCoordinates"></param>
        /// <returns></returns>
        public override CommonExecuteResult<FlatSurfaceParmeties> GetFlatSurfaceParmeter<T>(IEnumerable<T> inCoordinates)
        {
            // IterationsTimes counts from 1 and gains one for each triple tried, so three points
            // end at 2. HotPixelCount stays 0 unless a plane is accepted.
            IterationsTimes = 1;
            HotPixelCount = 0;

            if (inCoordinates.Count() < 3)
            {
                return new CommonExecuteResult<FlatSurfaceParmeties>().SetInnerExecption("数据量少于3");
            }

            CommonExecuteResult<FlatSurfaceParmeties> res;
            if (this.CompleteTraversal)
            {
                res = this.getBestMatchPlaneParmeter_CompleteTraversal(inCoordinates);
            }
            else
            {
                res = this.getBestMatchPlaneParmeter(inCoordinates);
            }

            return res;
        }



        private CommonExecuteResult<FlatSurfaceParmeties> getBestMatchPlaneParmeter<T>(IEnumerable<T> inCoordinates)
            where T : ICoordinate
        {
            // Shuffling changes which triple is tried first, so repeated calls on the same points
            // can return different planes.
            var ramdonList = RandomSortList(inCoordinates);

            for (int i = 0; i < ramdonList.Count; i++)
            {
                for (int j = i + 1; j < ramdonList.Count; j++)
                {
                    for (int k = j + 1; k < ramdonList.Count; k++)
                    {
                        IterationsTimes++;

                        var parmeters = VectorTool.GetPlaneParmeter(ramdonList[i], ramdonList[j], ramdonList[k]);

                        var count = 0;

                        // Reset for each triple and set only on acceptance, to the number of
                        // points outside the tolerance.
                        HotPixelCount = 0;

                        foreach (var coordinate in ramdonList)
                        {
                            // The comparison is strict, so a point exactly PlanePermissibleError
                            // from the plane does not count.
                            if (VectorTool.DistPt2Panel(coordinate, parmeters) < this.PlanePermissibleError)
                            {
                                count++;
                            }
                        }

                        // The ratio is scaled to percent: 6 of 10 points within tolerance gives
                        // 60, which meets the default of 60.
                        if ((count * 1.0 / ramdonList.Count) * 100 >= this.PercentageOfPlanePoints)
                        {
                            HotPixelCount = ramdonList.Count - count;
                            return new CommonExecuteResult<FlatSurfaceParmeties>(parmeters);
                        }
                    }
                }
            }

            // No triple reached the required share, so a failed result names the tolerance and the
            // percentage.
            return new CommonExecuteResult<FlatSurfaceParmeties>()
                .SetInnerExecption($"没有解算到距离平面小于{this.PlanePermissibleError}m，" +
                $"且比例达{this.PercentageOfPlanePoints}%的理想平面");
        }


        private CommonExecuteResult<FlatSurfaceParmeties> getBestMatchPlaneParmeter_CompleteTraversal<T>(IEnumerable<T> inCoordinates)
            where T : ICoordinate
        {
            // Every triple of the n points is built and scored against all n points, about n⁴/6
            // distance checks; 10 points give 120 triples and 1200 checks.
            var coordinates = inCoordinates.ToList();

            var dic = new Dictionary<FlatSurfaceParmeties, int>();

            for (int i = 0; i < coordinates.Count; i++)
            {
                for (int j = i + 1; j < coordinates.Count; j++)
                {
                    for (int k = j + 1; k < coordinates.Count; k++)
                    {
                        IterationsTimes++;

                        var parmeters = VectorTool.GetPlaneParmeter(coordinates[i], coordinates[j], coordinates[k]);

                        var count = 0;

                        foreach (var coordinate in coordinates)
                        {
                            if (VectorTool.DistPt2Panel(coordinate, parmeters) < this.PlanePermissibleError)
                            {
                                count++;
                            }
                        }

                        dic.Add(parmeters, count);
                    }
                }

            }

            // With at least three points there is at least one triple, so Max has a value.
            var maxMatch = dic.Select(p => p.Value).Max();

            CommonExecuteResult<FlatSurfaceParmeties> res;
            if ((maxMatch * 1.0 / coordinates.Count) * 100 >= this.PercentageOfPlanePoints)
            {
                HotPixelCount = coordinates.Count - maxMatch;

                // Among planes tied on the best count, the first one the dictionary enumerates is
                // returned.
                res = new CommonExecuteResult<FlatSurfaceParmeties>(dic.Where(p => p.Value == maxMatch).Select(p => p.Key).FirstOrDefault());
            }
            else
            {
                res = new CommonExecuteResult<FlatSurfaceParmeties>()
                .SetInnerExecption($"没有解算到距离平面小于{this.PlanePermissibleError}m，" +
                $"且比例达{this.PercentageOfPlanePoints}%的理想平面");
            }

            return res;
        }




        /// <summary>
        /// 无序列表
        /// </summary>
        /// <typeparam name="T">列表中对象类型</typeparam>
        /// <param name="ListT">列表对象</param>
        /// <returns></returns>
        public List<T> RandomSortList<T>(IEnumerable<T> ListT)
        {
            Random random = new Random();

            var newList = new List<T>();

            foreach (T item in ListT)
            {
                // Random.Next(Count + 1) picks a position from 0 to Count, so each item can land
                // anywhere in the list built so far, including the end.
                newList.Insert(random.Next(newList.Count + 1), item);
            }
            return newList;
        }

        /// <summary>
        /// Defaults are a tolerance of 0.01 in coordinate units and a 60 percent share, which is
        /// compared on a 0 to 100 scale.
        /// </summary>
        private bool completeTraversal = false;
        private double percentageOfPlanePoints = 60;
        private double planePermissibleError = 1e-2;
    }
}
