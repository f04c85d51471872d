/*
 * Turns a point set into straight boundary segments. Points are first ordered by a greedy
 * nearest-neighbor walk, and consecutive points plus the last-to-first pair become segments.
 * VectorCluster then groups those segments by collinearity. Each group of points gets a fitted
 * line, and the group's center segment is built from two points projected onto that line.
 */
using QuariLor.Cluster;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.Cluster
{
    /// <summary>
    /// Starts at Sps[0] and repeatedly appends the closest remaining point to the last appended
    /// one. It needs at least one point.
    /// </summary>
    internal class Sorter<T>
        where T : class, ICoordinate, new()
    {
        /// <summary>
        /// 按最近邻关系为点集排序
        /// </summary>
        /// <param name="Sps"></param>
        /// <returns></returns>
        public List<T> OutLineSort(List<T> Sps)
        {
            var OutLine = new List<T>(Sps.Count) { Sps[0] };
            var temp = new List<T>(Sps);
            // Remove drops only the first equal entry, so a duplicate of the start point stays in
            // temp and is picked up later.
            temp.Remove(OutLine[0]);

            while (temp.Count > 0)
            {
                //OutLine始终有一个数做判断据准
                //temp每次剔除一个与判断依据最小的点
                //依据由OutLine[i] 直接变成找到的temp最近点，一层一层的取出 temp里的所有点
                var a = OutLine[OutLine.Count - 1];//轮之前找到的不能再作为判断依据
                double target = double.MaxValue;
                var targetPoint = temp[0];
                for (int i = 0; i < temp.Count; i++)
                {
                    var b = temp[i];

                    // Compares squared distances, which gives the same ordering as true distances
                    // without a square root.
                    double space = Math.Abs((a.N - b.N) * (a.N - b.N) + (a.E - b.E) * (a.E - b.E));

                    // The strict comparison means that among equally close points the earliest in
                    // temp wins.
                    if (space < target)
                    {
                        targetPoint = b;
                        target = space;
                        continue;
                    }
                }
                OutLine.Add(targetPoint);
                temp.Remove(targetPoint);
            }

            return OutLine;
        }
    }


    public class OutLineSorter<T>
        where T : class, ICoordinate, new()
    {
        /// <summary>
        /// 得到一个包含外边界的集合
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public List<CenterGroup<Vector<T>, T>> GetOutLine(List<T> points)
        {
            // Fewer than two points cannot form a segment, so an empty list is returned.
            if (points.Count < 2) return new List<CenterGroup<Vector<T>, T>>();

            var sorter = new Sorter<T>();
            var sortedPoints = sorter.OutLineSort(points);
            var linePoints = new List<Vector<T>>();
            for (int i = 0; i < sortedPoints.Count - 1; i++)
            {
                T p1 = sortedPoints[i];
                T p2 = sortedPoints[i + 1];
                linePoints.Add(new Vector<T>() { Point1 = p1, Point2 = p2 });
            }
            var p00 = sortedPoints[0];
            var p11 = sortedPoints[sortedPoints.Count - 1];
            // Closes the loop: n sorted points give n − 1 consecutive segments plus this one, for
            // example 4 points give 4 segments.
            linePoints.Add(new Vector<T>() { Point1 = p00, Point2 = p11 });
            // The returned groups are lists of distinct segment endpoints, not segments.
            var linegulps = new VectorCluster().Cluste(linePoints);

            var groups = new List<CenterGroup<Vector<T>, T>>();
            foreach (var group in linegulps)
            {
                var tg = new CenterGroup<Vector<T>, T>();
                tg.Elements.AddRange(group.List);
                // Fits a line with E as the independent value and N as the dependent value. When
                // the fit succeeds, the two points returned by GetFastestGroup are dropped
                // perpendicularly onto that line to form the center segment.
                if (MathTool.GetKb(tg.Elements.Select(s => s.E).ToArray(),
                tg.Elements.Select(s => s.N).ToArray(),
                out double ka, out double kb))
                {
                    MathTool.GetFastestGroup(tg.Elements.ToList<ICoordinate>(), out ICoordinate start, out ICoordinate end);

                    start = MathTool.GetFootOfPerpendicular<T>(ka, kb, start);
                    end = MathTool.GetFootOfPerpendicular<T>(ka, kb, end);

                    tg.Center = new Vector<T>() { Point1 = start as T, Point2 = end as T };
                }
                else
                {
                    // When the fit fails, the first two points of the group serve as the center
                    // segment.
                    tg.Center = new Vector<T>() { Point1 = group.List[0], Point2 = group.List[1] };
                }
                groups.Add(tg);
            }
            return groups;
        }
    }

}
