/*
 * Finds an approximate minimum-area rectangle around a point set. The points are rotated about
 * their centroid in half-degree steps from 0° to 90°, the axis-aligned bounding box is taken at
 * each angle, and the smallest box is kept. Its corners are then rotated back by the same angle so
 * they lie around the original points. A quarter turn is enough because a rectangle's orientation
 * repeats every 90°.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.CoorConvert
{
    public static class MinRectangleFinder
    {
        private class RectangleInfo
        {
            public List<XY> Conners { get; private set; }
            public double Angle { get; private set; }
            public double Area
            {
                get;private set;
            }
            public RectangleInfo(double angle, List<XY> conners)
            {
                this.Angle = angle;
                this.Conners = conners;
                // The corners are axis-aligned, so width × height from their extents is the box
                // area.
                Area = (Conners.Max(t => t.X) - Conners.Min(t => t.X)) * (Conners.Max(t => t.Y) - Conners.Min(t => t.Y));
            }
        }
        private static XY FindCenter(XY[] ptsArray)
        {
            double x_sum, y_sum;
            x_sum = 0; y_sum = 0;
            int n = ptsArray.Length;
            for (var i = 0; i < n; i++)
            {
                x_sum += ptsArray[i].X;
                y_sum += ptsArray[i].Y;
            }
            double mx = x_sum / n;
            double my = y_sum / n;
            XY center = new XY(mx,my);
            return center;
        }

        /// <summary>
        /// Rotates counter-clockwise (with Y up) by theta degrees about center.
        /// </summary>
        private static XY rotate(XY pt, XY center, double theta)
        {
            var x = pt.X;
            var y = pt.Y;
            var x0 = center.X;
            var y0 = center.Y;
            var theta1 = theta / 180 * Math.PI;
            var x1 = (x - x0) * Math.Cos(theta1) - (y - y0) * Math.Sin(theta1) + x0;
            var y1 = (x - x0) * Math.Sin(theta1) + (y - y0) * Math.Cos(theta1) + y0;
            return new XY(x1, y1);
        }

        private static List<XY> FindRectangle(IEnumerable<XY> pts)
        {
            // Corner order is min-min, max-min, max-max, min-max, which runs counter-clockwise
            // with Y up.
            return new List<XY>()
            {
                new XY(pts.Min(t => t.X),pts.Min(t=>t.Y)),
                new XY(pts.Max(t => t.X),pts.Min(t=>t.Y)),
                new XY(pts.Max(t => t.X),pts.Max(t=>t.Y)),
                new XY(pts.Min(t => t.X),pts.Max(t=>t.Y)),
            };
        }

        public static List<XY> GetMinRectangleConners(IEnumerable<XY> pts)
        {
            // An empty set gives a NaN centroid from 0/0, and then Min throws
            // InvalidOperationException in FindRectangle.
            var center = FindCenter(pts.ToArray());
            List<RectangleInfo> rectList = new List<RectangleInfo>();

            // 0.5 is exact in binary, so theta reaches 90 exactly and 181 angles are tried; pts is
            // enumerated again for each angle.
            for (var theta = 0.0; theta <= 90; theta += 0.5)
            {
                var tmp = new List<XY>();
                foreach (var pt in pts)
                {
                    tmp.Add(rotate(pt, center, theta));
                }
                rectList.Add(new RectangleInfo(theta, FindRectangle(tmp)));
            }
            var min = rectList[0];
            foreach (var rect in rectList)
            {
                // The strict < keeps the earliest angle on ties, so an already axis-aligned set
                // returns its plain bounding box.
                if (rect.Area < min.Area)
                {
                    min = rect;
                }
            }
            List<XY> rt = new List<XY>();
            for (int i = 0; i < min.Conners.Count; i++)
            {
                rt.Add(rotate(min.Conners[i], center, min.Angle * -1));
            }
            return rt;
        }
    }
}
