using System;
using System.Collections.Generic;

namespace TraverseMxCadEditor
{
    /// <summary>
    /// 椭圆类
    /// </summary>
    public class MyEllipse
    {

        public List<EllipsePoint> EllipsePoints
        {
            get
            {
                return ellipsePoints;
            }
        }

        private List<EllipsePoint> ellipsePoints = new List<EllipsePoint>();

        /// <summary>
        /// 椭圆类
        /// </summary>
        /// <param name="centerX"></param>
        /// <param name="centerY"></param>
        /// <param name="a">长轴</param>
        /// <param name="b">短轴</param>
        /// <param name="aAzimuth">角度</param>
        /// <param name="pointsCount">组成椭圆的点数</param>
        public MyEllipse(double centerX, double centerY, double a, double b, double aAzimuth, int pointsCount = 100)
        {
            double minA = 0 - a;

            int length = pointsCount / 2;

            // For example, a=10 and pointsCount=8 give length 4 and a step of 20/3, so X runs from
            // -10 to 10. An odd pointsCount drops one point. Below 2, the loop never runs and the list
            // stays empty.
            double split_length = (2 * a) / Math.Max(length - 1, 1);

            //以a为方向，生成上下弧
            for (int i = 0; i < length; i++)
            {
                double curX = minA + (i * split_length);

                // At X=-a the first pair both have Y=0, so they coincide.
                double curY = Math.Sqrt(b * b * Math.Max(0, 1 - (curX * curX / (a * a))));

                EllipsePoints.Add(new EllipsePoint() { X = curX, Y = curY });
                EllipsePoints.Add(new EllipsePoint() { X = curX, Y = -1 * curY });
            }

            // An ellipse looks the same after a half turn, so azimuths above 180 are folded back
            // by 180 degrees.
            if (aAzimuth > 180)
            {
                aAzimuth -= 180;
            }
            //以中为圆心，旋转周边点位，得到完整的椭圆
            double angle = 90 - aAzimuth;
            if (angle < 0)
            {
                angle += 360;
            }
            // The azimuth is converted to a counter-clockwise angle from the X axis, so an azimuth
            // of 30 gives 60 degrees, then radians.
            angle = (angle / 180) * Math.PI;

            foreach (var pnt in EllipsePoints)
            {
                // X and Y are copied first because both formulas need the unrotated X and Y.
                double offsetX = pnt.X;
                double offsetY = pnt.Y;
                //旋转变换，将建立的椭圆转换到正常角度
                pnt.X = (Math.Cos(angle)) * offsetX - (Math.Sin(angle) * offsetY) + centerX;
                pnt.Y = (Math.Sin(angle)) * offsetX + (Math.Cos(angle) * offsetY) + centerY;
            }
        }
    }

    public class EllipsePoint
    {
        public long Id { get; set; }
        public double X { get; set; }
        public double Y { get; set; }

    }
}
