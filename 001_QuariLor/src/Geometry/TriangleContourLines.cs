/*
 * Builds a triangulated network from the points with Construction_TIN and cuts it at a given
 * height. Inital stores the triangles. GetLines walks each triangle and joins the threshold
 * crossings on its edges into segments, returning an empty list if Inital hasn't run.
 */
using QuariLor.TIN;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.Geometry
{
    /// <summary>
    /// 三角化算法实现
    /// </summary>
    public class TriangleContourLines : IContourLineProvider
    {
        /// <summary>
        /// 三角关系列表
        /// </summary>
        private TriangleList<XYZ> triangles;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="points"></param>
        public TriangleList<XYZ> Inital(List<XYZ> points)
        {
            triangles = Construction_TIN.GetTriangleNet<XYZ>(points);
            return triangles;
        }

        /// <summary>
        /// 获取某个高程点集合
        /// </summary>
        /// <param name="threshold"></param>
        /// <returns></returns>
        public List<Tuple<XYZ, XYZ>> GetLines(double threshold)
        {
            if (triangles == null) return new List<Tuple<XYZ, XYZ>>(0);
            // The capacity is set to one segment per triangle as a starting size.
            List<Tuple<XYZ, XYZ>> lines = new List<Tuple<XYZ, XYZ>>(triangles.Count);
            for (int i = 0; i < triangles.Count; i++)
            {
                var triangle = triangles[i];
                //        A ---- B
                //         \    /
                //           C 
                var a = triangle.A;
                var b = triangle.B;
                var c = triangle.C;

                // A null from GetZInterPoint is read as no crossing. With crossings on exactly two
                // edges only one pair matches and one segment is added; three non-null crossings
                // add three segments.
                var interAB = MathTool.GetZInterPoint(a, b, threshold);
                var interBC = MathTool.GetZInterPoint(b, c, threshold);
                var interCA = MathTool.GetZInterPoint(c, a, threshold);

                if (interAB != null && interBC != null) lines.Add(new Tuple<XYZ, XYZ>(interAB, interBC));
                if (interBC != null && interCA != null) lines.Add(new Tuple<XYZ, XYZ>(interBC, interCA));
                if (interCA != null && interAB != null) lines.Add(new Tuple<XYZ, XYZ>(interCA, interAB));
            }
            return lines;
        }
    }
}
