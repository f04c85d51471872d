/*
 * Turns scattered XYZ points into a regular grid and traces contour segments across it. Inital
 * pads the points' bounding box by one grid width on each side and lays nodes gridWidth apart. It
 * fills each node's Z from GetZValue when that is set, or otherwise by distance weighting over all
 * points, and returns the grid cells. GetLines reads the node array that Inital stored, so Inital
 * must run first. GetZValue has to be assigned before Inital for it to take effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.Geometry
{
    /// <summary>
    /// 网格等高线实现
    /// </summary>
    public class GridContourLines : IContourLineProvider
    {
        /// <summary>
        /// 网格x
        /// </summary>
        private int x_num = 0;

        /// <summary>
        /// 网格y
        /// </summary>
        private int y_num = 0;

        /// <summary>
        /// 总长度位置
        /// </summary>
        private double w = 0;
        /// <summary>
        /// 总高度
        /// </summary>
        private double h = 0;

        /// <summary>
        /// 网格数据
        /// </summary>
        private XYZ[] data = null;

        /// <summary>
        /// 网格宽度
        /// </summary>
        private double GridWidth = 0;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="gridWidth"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        public ContourGrid[] Inital(double gridWidth, List<XYZ> points)
        {
            GridWidth = gridWidth;

            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;

            for (int i = 0; i < points.Count; i++)
            {
                minX = Math.Min(points[i].X, minX);
                maxX = Math.Max(points[i].X, maxX);
                minY = Math.Min(points[i].Y, minY);
                maxY = Math.Max(points[i].Y, maxY);
            }
            // Padding by one grid width keeps every input point inside the grid. For example, X
            // from 0 to 10 with gridWidth 2 gives minX -2, maxX 12 and w 14, so x_num = 14 / 2 + 1
            // = 8 nodes at -2, 0, ..., 12.
            minX -= gridWidth;
            maxX += gridWidth;
            minY -= gridWidth;
            maxY += gridWidth;
            w = maxX - minX;
            h = maxY - minY;

            // The cast truncates, so when w is not a whole multiple of gridWidth the last node
            // column stops short of maxX.
            x_num = (int)(w / gridWidth) + 1;
            y_num = (int)(h / gridWidth) + 1;

            //构建数据
            data = new XYZ[x_num * y_num];
            for (int i = 0; i < x_num; i++)
            {
                for (int j = 0; j < y_num; j++)
                {
                    // Nodes are stored column by column: the y_num nodes for X index i are
                    // contiguous, so node (i, j) sits at i * y_num + j. For example, (2, 3) with
                    // y_num 5 is at 13.
                    int index = i * y_num + j;
                    data[index] = new XYZ();
                    data[index].X = minX + i * gridWidth;
                    data[index].Y = minY + j * gridWidth;
                    // Without GetZValue, each node visits every input point, so filling the grid
                    // costs x_num * y_num * points.Count distance computations.
                    data[index].Z = GetZValue != null ? GetZValue(data[index].X, data[index].Y) : GetIdwValue(points, data[index]);
                }
            }

            //构建网格（共usedCGI个网格）
            var gs = new ContourGrid[(x_num - 1) * (y_num - 1)];
            // ContourGrid is a struct, so assigning through gs[usedCGI] writes into the array
            // element itself, not into a copy.
            int usedCGI = 0;
            // Loops start at 1 in both directions so each cell takes corners (i, j), (i, j-1),
            // (i-1, j-1) and (i-1, j). These go around the cell, so consecutive corners share an
            // edge.
            for (int i = 1; i < x_num; i++)
            {
                for (int j = 1; j < y_num; j++)
                {
                    //        P2 ---- P3
                    //         |      |
                    //         |      |
                    //        P1 ---- P4
                    var p1 = data[i * y_num + j];
                    var p2 = data[i * y_num + j - 1];
                    var p3 = data[(i - 1) * y_num + j - 1];
                    var p4 = data[(i - 1) * y_num + j];
                    gs[usedCGI].P1 = p1;
                    gs[usedCGI].P2 = p2;
                    gs[usedCGI].P3 = p3;
                    gs[usedCGI].P4 = p4;
                    usedCGI++;
                }
            }

            return gs;
        }

        /// <summary>
        /// 获取规定Z值的实现
        /// </summary>
        public Func<double, double, double> GetZValue { get; set; }

        /// <summary>
        /// IDW
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        private float GetIdwValue(List<XYZ> points, XYZ gridPoint)
        {
            double v = 0;
            // The first pass stores each point's horizontal distance, ignoring Z, in list order.
            // The second pass walks the list in the same order, so weight k matches point k.
            double[] ds = new double[points.Count];
            int usedIndex = 0;
            foreach (var point in points)
            {
                double dx = gridPoint.X - point.X;
                double dy = gridPoint.Y - point.Y;
                double d = Math.Sqrt(dx * dx + dy * dy);
                ds[usedIndex] = d;
                usedIndex++;
            }
            // MathTool.GetWeights turns the distances into one weight per point. The result is the
            // weighted sum of Z, narrowed to float on return.
            var ws = MathTool.GetWeights(ds);
            usedIndex = 0;
            foreach (var point in points)
            {
                v += point.Z * ws[usedIndex];
                usedIndex++;
            }
            return (float)v;
        }

        /// <summary>
        /// 算法已经优化为直接IDW模式
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        private float GetValue(List<XYZ> points, XYZ gridPoint)
        {
            double vw = 0, w = 0;
            foreach (var point in points)
            {
                double dx = gridPoint.X - point.X;
                double dy = gridPoint.Y - point.Y;
                double wv = 1 / (dx * dx + dy * dy);
                vw += wv;
                w += point.Z * wv;
            }
            return (float)(w / vw);
        }

        /// <summary>
        /// 获取某个高程对应的线段
        /// </summary>
        /// <param name="threshold"></param>
        /// <returns></returns>
        public List<Tuple<XYZ, XYZ>> GetLines(double threshold)
        {
            // The capacity is only a starting size; a cell can add up to two segments.
            List<Tuple<XYZ, XYZ>> lines = new List<Tuple<XYZ, XYZ>>(x_num * y_num);
            //        P2 ---- P3
            //         |      |
            //         |      |
            //        P1 ---- P4
            for (int i = 1; i < x_num; i++)
            {
                for (int j = 1; j < y_num; j++)
                {
                    var p1 = data[i * y_num + j];
                    var p2 = data[i * y_num + j - 1];
                    var p3 = data[(i - 1) * y_num + j - 1];
                    var p4 = data[(i - 1) * y_num + j];


                    // Each of the four cell edges is tested against the threshold, and a null
                    // result is treated as no crossing on that edge.
                    var i12 = MathTool.GetZInterPoint(p1, p2, threshold);
                    var i23 = MathTool.GetZInterPoint(p2, p3, threshold);
                    var i34 = MathTool.GetZInterPoint(p3, p4, threshold);
                    var i41 = MathTool.GetZInterPoint(p4, p1, threshold);

                    // Consecutive edge crossings are joined, so a cell can produce more than one
                    // segment. When all four edges are crossed, the cell centre value picks which
                    // two pairs are joined.
                    bool saddle = i12 != null && i23 != null && i34 != null && i41 != null;
                    // When all four edges are crossed, the segments cut off corners p2 (i12-i23)
                    // and p4 (i34-i41) if the four-corner mean lies on p1's side of the threshold;
                    // otherwise they cut off p3 and p1. For example, Z 1, 0, 1, 0 at threshold 0.5
                    // gives a mean of 0.5, which counts as above like p1, so p2 and p4 are cut
                    // off.
                    bool joinP1P3 = ((p1.Z + p2.Z + p3.Z + p4.Z) / 4 >= threshold) == (p1.Z >= threshold);
                    if (i12 != null && i23 != null && (!saddle || joinP1P3)) lines.Add(new Tuple<XYZ, XYZ>(i12, i23));
                    if (i23 != null && i34 != null && (!saddle || !joinP1P3)) lines.Add(new Tuple<XYZ, XYZ>(i23, i34));
                    if (i34 != null && i41 != null && (!saddle || joinP1P3)) lines.Add(new Tuple<XYZ, XYZ>(i34, i41));
                    if (i41 != null && i12 != null && (!saddle || !joinP1P3)) lines.Add(new Tuple<XYZ, XYZ>(i41, i12));

                    // Crossings on opposite edges (p1-p2 with p3-p4, or p2-p3 with p4-p1) are
                    // joined straight across the cell, which the adjacent-edge pairs above don't
                    // cover.
                    if (i12 != null && i34 != null && i23 == null)
                        lines.Add(new Tuple<XYZ, XYZ>(i12, i34));
                    if (i23 != null && i41 != null && i34 == null)
                        lines.Add(new Tuple<XYZ, XYZ>(i23, i41));

                }
            }
            return lines;
        }
    }

    /// <summary>
    /// 一个网格
    /// </summary>
    public struct ContourGrid
    {
        //P1 ---- P2
        //|       |
        //|       |
        //P4 ---- P3
        /// <summary>
        /// 点
        /// </summary>
        public XYZ P1 { get; set; }
        /// <summary>
        /// 点
        /// </summary>
        public XYZ P2 { get; set; }
        /// <summary>
        /// 点
        /// </summary>
        public XYZ P3 { get; set; }
        /// <summary>
        /// 点
        /// </summary>
        public XYZ P4 { get; set; }

    }
}
