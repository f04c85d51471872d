/*
 * Maps surveyed points (N, E) to integer pixel positions inside a screen rectangle less a border
 * margin. Each GetScreenPoint call first runs Initaial, which sets one scale K and offsets dx, dy
 * from the extents of the points. getScreenPoint then sends E to X and N to a negated Y, and
 * shifts every Y so the largest N lands on the margin. K, dx and dy are instance state written by
 * Initaial, which is why getScreenPoint must only run after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor
{
    public class ScreenPoint
    {
        public int X;
        public int Y;
    }

    public class CoordToScreenPointConveter
    {
        /// <summary>
        /// The points whose extents set the scale; a null list makes GetScreenPoint return an empty
        /// list.
        /// </summary>
        private List<ICoordinate> sourcePoint;

        public List<ICoordinate> SourcePoint
        {
            get { return sourcePoint; }
            set { sourcePoint = value; }
        }
        public double ScreenWith { get; set; }
        public double ScreenHight { get; set; }

        public double IntervalFromBorder { get; set; }

        double K = 1;
        double dx = 0;
        double dy = 0;

        private bool Initaial()
        {
            // An empty list leaves K, dx and dy untouched and GetScreenPoint returns no points.
            if (SourcePoint.Count < 1)
                return false;
            double sW = ScreenWith - 2 * IntervalFromBorder;
            double sH = ScreenHight - 2 * IntervalFromBorder;
            double minN = SourcePoint.Select(n => n.N).Min();
            double maxN = SourcePoint.Select(n => n.N).Max();
            double minE = SourcePoint.Select(n => n.E).Min();
            double maxE = SourcePoint.Select(n => n.E).Max();
            // cW is the N extent and is paired with the usable height sH; cH is the E extent,
            // paired with the width sW.
            double cW = maxN - minN;
            double cH = maxE - minE;
            // The span needing more coordinate units per pixel sets the scale K. If all points
            // coincide, K falls back to 1 so that they sit at the border margin.
            if (cH < cW)//确定采用高度还是宽度设置
            {
                K = Math.Max(cW / sH, cH / sW);
            }
            else
            {
                K = Math.Max(cH / sW, cW / sH);
            }
            // K is 0 only when every point coincides, which keeps the divisions below finite.
            if (K == 0)
                K = 1;
            // Example: N in 0..100, E in 0..50, a 300×300 screen and margin 50 give K =
            // max(100/200, 50/200) = 0.5, dx = 50 and dy = 50.
            dx = IntervalFromBorder - minE / K;
            dy = IntervalFromBorder - minN / K;
            return true;
        }

        public List<ScreenPoint> GetScreenPoint()
        {
            if (SourcePoint == null)
                return new List<ScreenPoint>();
            if (!Initaial())
                return new List<ScreenPoint>();
            return getScreenPoint();
        }

        private List<ScreenPoint> getScreenPoint()
        {
            List<ScreenPoint> res = new List<ScreenPoint>();
            foreach(var point in SourcePoint)
            {
                var temp = new ScreenPoint();                
                // The int cast truncates toward zero; in the example, E = 50 gives X = 50 / 0.5 +
                // 50 = 150.
                temp.X = (int)(point.E / K + dx);
                temp.Y = (int)(-1 * (point.N / K + dy));
                
                res.Add(temp);
            }
            // In the example, N = 100 gives Y = −250 and N = 0 gives Y = −50, so minY is −250.
            var minY = res.Select(m => m.Y).Min();
            foreach(var point in res)
            {
                // After the shift, Y equals (maxN − N) / K + margin up to truncation, so dy
                // cancels out. The example maps N = 100 to 50 and N = 0 to 250.
                point.Y = (int)(point.Y-minY+IntervalFromBorder);
            }
            return res;
        }
    }
}
