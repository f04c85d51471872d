/*
 * Two-component vector with copy and value constructors, length, arithmetic operators that each
 * return a new XY, and conversions to an array with zero height or to a TwoDimCoordinate. XYR adds
 * a residual value to a measured point.
 */
using System;
using System.ComponentModel;

namespace QuariLor
{
    /// <summary>
    /// 二维向量
    /// </summary>
    public class XY : IXY
    {
        public XY()
        { }
        public XY(XY p)
        {
            this.X = p.X;
            this.Y = p.Y;
        }
        public XY(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }
        double x;

        /// <summary>
        ///  x 向量
        /// </summary>
        public virtual double X
        {
            get
            {
                return x;
            }
            set
            {
                this.x = value;
            }
        }
        double y;
        /// <summary>
        ///  y 向量
        /// </summary>
        public virtual double Y
        {
            get
            {
                return y;
            }
            set
            {
                this.y = value;
            }
        }
        /// <summary>
        /// Height is fixed at 0; XYZ hides this method with its own three-value version.
        /// </summary>
        public double[] ToXYZArray()
        {
            return new double[]{ X, Y ,0};
        }
        public TwoDimCoordinate ToTwoDimCoordinate()
        {
            // X becomes E and Y becomes N.
            return new TwoDimCoordinate { E = X, N = Y };
        }
        public double GetLenght()
        {
            return Math.Sqrt(X * X + Y * Y);
        }
        /// <summary>
        /// Operators build a plain XY, so an XYR operand loses its Residual in the result.
        /// </summary>
        public static XY operator -(XY v1, XY v2)
        {
            return new XY(v1.X - v2.X, v1.Y - v2.Y);
        }
        public static XY operator +(XY v1, XY v2)
        {
            return new XY(v1.X + v2.X, v1.Y + v2.Y);
        }
        public static XY operator +(XY v1, double[] v2)
        {
            // Reads only v2[0] and v2[1]; shorter arrays throw IndexOutOfRangeException and extra
            // entries are ignored.
            return new XY(v1.X + v2[0], v1.Y + v2[1]);
        }
        /// <summary>
        /// Dividing by zero gives infinities or NaN under IEEE rules rather than an exception.
        /// </summary>
        public static XY operator /(XY v1, double lenght)
        {
            return new XY(v1.X / lenght, v1.Y / lenght);
        }
        public static XY operator *(XY v1, double lenght)
        {
            return new XY(v1.X * lenght, v1.Y * lenght);
        }
        public static XY operator *(double lenght, XY v1)
        {
            return v1 * lenght;
        }
    }
    /// <summary>
    /// 创建一个测量点信息
    /// </summary>
    public class XYR : XY
    {
        public XYR()
        {
        }

        /// <param name="x"></param>
        /// <param name="y"></param>
        public XYR(double x, double y) : base(x, y)
        {
        }
        /// <summary>
        /// 残差
        /// </summary>
        [Description("残差")]
        public double Residual { get; set; }
    }
}
