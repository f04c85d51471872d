/*
 * Clusters points around straight lines N = a·E + b. Starting lines come from pairs of points that
 * share no point with an earlier chosen pair. Each point is assigned to the line with the smallest
 * point-to-line distance, and each line is refitted from its points. Two lines count as equal when
 * their directions differ by less than one arc second.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.Cluster
{
    public class StraightLine
    {
        /// <summary>
        /// a is the slope and b the intercept, as the two sample points (E = 0, N = b) and (E = 1,
        /// N = a + b) in IsCenterEqual show.
        /// </summary>
        public double a { get; set; } = 1;
        public double b { get; set; }
    }

    public class StraightLineCluster<T> : Cluster<StraightLine, T>
        where T : class, ICoordinate, new()
    {
        protected override List<StraightLine> InitialCenters(int k, List<T> Sps)
        {
            var temp_centers = new List<StraightLine>(k);
            List<List<T>> chooseGroups = new List<List<T>>();

            foreach (var startgroup in MathTool.GetGroup(Sps, 2))
            {
                // A pair is skipped if either of its points already belongs to a chosen pair, so
                // no point seeds two lines.
                if (!startgroup.Exists(p => chooseGroups.Exists(cps => cps.Contains(p))))//因为有种可能是重复点，这样就会造成多个0，所以必须保证这种情况下都无重复值
                {
                    if (temp_centers.Count < k)
                    {
                        // The pair is recorded before GetAB is checked, so its points are excluded
                        // from later pairs even when no line is produced from them.
                        chooseGroups.Add(startgroup);
                        //初始化的中心点必须是直线
                        if (MathTool.GetAB(startgroup[0].E,
                                    startgroup[0].N, startgroup[1].E, startgroup[1].N,
                                    out double a, out double b))
                        {
                            temp_centers.Add(new StraightLine() { a = a, b = b });
                        }
                    }
                }
            }
            return temp_centers;
        }

        protected override StraightLine findNewCenter(List<T> Sps)
        {
            // A null result when the fit fails makes Cluste stop with IsAvailable false.
            if (MathTool.GetKb(Sps.Select(s => s.E).ToArray(),
               Sps.Select(s => s.N).ToArray(),
               out double a, out double b))
            {
                return new StraightLine() { a = a, b = b };
            }
            //拟合时数据可能无效无法拟合出来,自变量N ，因变量E
            return null;
        }

        protected override double GetDistanceToCenter(StraightLine center, T element)
        {
            return MathTool.GetPointToLineDis(element.E, element.N, center.a, center.b);
        }

        protected override bool IsCenterEqual(StraightLine c1, StraightLine c2)
        {
            //两直线夹角小于1秒时认定为同一条线
            if (c1.a == c2.a && c1.b == c2.b)
            {
                return true;
            }
            // Both vectors reduce to the direction (1, a), so b does not affect the result. Lines
            // with a = 1, b = 0 and a = 1, b = 5 give an angle of 0 and count as equal.
            var v1 = new Coordinate() { E = 1, N = c1.a + c1.b } - new Coordinate() { E = 0, N = c1.b };
            var v2 = new Coordinate() { E = 1, N = c2.a + c2.b } - new Coordinate() { E = 0, N = c2.b };
            // Multiplying by 3600 and comparing to 1 tests the angle against one arc second,
            // treating GetAngle's result as degrees.
            return MathTool.GetAngle(v1, v2) * 3600 < 1;
        }

    }

}
