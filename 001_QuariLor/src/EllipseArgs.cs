/*
 * Holds a fitted conic with its axes, angle and fit arrays, and gets distances and axis points by
 * meeting lines with the curve. GetResidualF0 and GetEllipse3DF0 draw lines through (X, Y) and
 * pass them to GetCrossPointF0, which solves the conic along each line. The coefficients are used
 * as x² + A·xy + B·y² + C·x + D·y + E = 0, with the x² term fixed at 1.
 */
using System;
using System.Linq;
using QuariLor.Geometry;

namespace QuariLor
{
    /// <summary>
    /// 椭圆参数
    /// </summary>
    public class EllipseArgs
    {
        /// <summary>ax^2+bxy+cy^2+dx+ey+f=0中的A</summary>
        public double A { get; set; }

        /// <summary>ax^2+bxy+cy^2+dx+ey+f=0中的B</summary>
        public double B { get; set; }

        /// <summary>ax^2+bxy+cy^2+dx+ey+f=0中的C</summary>
        public double C { get; set; }

        /// <summary>ax^2+bxy+cy^2+dx+ey+f=0中的D</summary>
        public double D { get; set; }

        /// <summary>ax^2+bxy+cy^2+dx+ey+f=0中的E</summary>
        public double E { get; set; }

        /// <summary>ax^2+bxy+cy^2+dx+ey+f=0中的F</summary>
        public double F { get; set; }

        /// <summary>原点偏移量X(<see cref="QuariLor.EllipseTool2"/>中使用，其他情况下不要使用)</summary>
        public double X { get; set; }

        /// <summary>原点偏移量Y(<see cref="QuariLor.EllipseTool2"/>中使用，其他情况下不要使用)</summary>
        public double Y { get; set; }

        /// <summary>A轴半长</summary>
        public double a { get; set; }

        /// <summary>B轴半长</summary>
        public double b { get; set; }

        /// <summary>长轴方向角</summary>
        public double Angle { get; set; }

        /// <summary>拟合残差</summary>
        public double[] Errors { get; set; }

        /// <summary>拟合理论值X</summary>
        public double[] TheoryX { get; set; }

        /// <summary>拟合理论值Y</summary>
        public double[] TheoryY { get; set; }

        /// <summary>
        /// Added, with CenterY, to the centre and to every axis point in GetEllipse3DF0.
        /// </summary>
        public double CenterX { get; set; }

        public double CenterY { get; set; }


        /// <summary>
        /// 过点[X,Y]计算椭圆的残差f0(指点到椭圆的距离)
        /// </summary>
        public double GetResidualF0(double x, double y)
        {
            //以k过点(x,y)的直线与椭圆交点，求交点到点(x,y)距离最小的交点求残差
            //过点(x,y)的直线方程为y=kx+t

            double k = (y - this.Y) / (x - this.X);
            // The line runs through (X, Y) and (x, y), so the residual is measured along that ray.
            double t = this.Y - k * this.X;

            double X1, Y1, X2, Y2;
            if (!this.GetCrossPointF0(k, t, out X1, out Y1, out X2, out Y2))
            {
                // No real crossing gives the largest possible residual.
                return double.MaxValue;
            }
            else
            {
                double p1 = Math.Sqrt(Math.Pow(X1 - x, 2) + Math.Pow(Y1 - y, 2));
                double p2 = Math.Sqrt(Math.Pow(X2 - x, 2) + Math.Pow(Y2 - y, 2));

                // The nearer crossing gives the residual: x² + y² − 1 = 0, (X, Y) = (0, 0) and
                // point (2, 0) give crossings at x = ±1, distances 1 and 3, residual 1.
                return Math.Min(p1, p2);
            }
        }


        /// <summary>
        /// 计算直线y=kx+t与椭圆两个交点
        /// </summary>
        public bool GetCrossPointF0(double k, double t, out double X1, out double Y1, out double X2, out double Y2)
        {
            // Local A, B, C hide the properties: they are the x², x and constant terms after
            // substituting y = kx + t.
            double A = 1 + this.A * k + this.B * k * k;
            double B = this.A * t + 2 * k * t * this.B + this.C + this.D * k;
            double C = this.B * t * t + this.D * t + this.E;

            // Content[0] and Content[1] are read as the two x roots; each y comes back from the
            // line.
            CommonExecuteResult<double[]> solveResult = MathTool.SolveX(A, B, C);
            if (solveResult.IsSuccess)
            {
                X1 = solveResult.Content[0];
                Y1 = k * X1 + t;
                X2 = solveResult.Content[1];
                Y2 = k * X2 + t;

                return true;
            }
            else
            {
                X1 = 0;
                Y1 = 0;
                X2 = 0;
                Y2 = 0;

                return false;
            }
        }

        public Ellipse3D GetEllipse3DF0(TMOSCoorsSys TMOSCoorsSys)
        {
            Ellipse3D e = new Ellipse3D();
            // Coordinate takes the Y value first and X second, here and for every axis point
            // below.
            e.Center = new Coordinate(this.Y + this.CenterY, this.X + this.CenterX);

            e.ABCDEF = new double[] { 1, this.A, this.B, this.C ,this.D,this.E,0};

            //求出长轴两点坐标和短轴两点坐标
            double k = Math.Tan(MathTool.DegToRad(AngCoordCaculater.CastAzimuth(Angle + 90)));
            // Both lines pass through (X, Y): this one at Angle + 90 via CastAzimuth, the next at
            // Angle.
            double t = Y- k * X;
            double X1, Y1, X2, Y2, X3, Y3, X4, Y4;
            this.GetCrossPointF0(k, t, out X1, out Y1, out X2, out Y2);
            k = Math.Tan(MathTool.DegToRad(Angle));
            t = Y - k * X;
            this.GetCrossPointF0(k, t, out X3, out Y3, out X4, out Y4);

            //求出两轴长度
            double long1 = Math.Sqrt(Math.Pow(X1 - X2, 2) + Math.Pow(Y1 - Y2, 2));
            double short1 = Math.Sqrt(Math.Pow(X3 - X4, 2) + Math.Pow(Y3 - Y4, 2));

            Coordinate Center = new Coordinate(this.CenterY, this.CenterX);

            // The longer chord becomes the long axis: chords 10 and 6 keep the first pair as long,
            // 6 and 10 swap them.
            if (long1 > short1)
            {
                e.LongAxisP1 = new Coordinate(Y1, X1).Add(Center);
                e.LongAxisP2 = new Coordinate(Y2, X2).Add(Center);
                e.ShortAxisP1 = new Coordinate(Y3, X3).Add(Center);
                e.ShortAxisP2 = new Coordinate(Y4, X4).Add(Center);
            }
            else
            {
                e.LongAxisP1 = new Coordinate(Y3, X3).Add(Center);
                e.LongAxisP2 = new Coordinate(Y4, X4).Add(Center);
                e.ShortAxisP1 = new Coordinate(Y1, X1).Add(Center);
                e.ShortAxisP2 = new Coordinate(Y2, X2).Add(Center);
            }

            return e.ConvertBack(TMOSCoorsSys);
        }
    }
}
