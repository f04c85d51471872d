/*
 * Plane and spatial coordinates in north, east and height terms. TwoDimCoordinate holds N and E,
 * and Coordinate adds Z, constructors from arrays, XYZ, IXY and other ICoordinate values, and
 * vector arithmetic in which every operator returns a new Coordinate. XYZ style inputs are read
 * with X as E and Y as N, and arrays are taken in E, N, Z order to match ToArray. Length, unit
 * vector, distance and nearest-point search are built on these pieces.
 */
using System;
using System.Collections.Generic;
using QuariLor.RoadDesign;

namespace QuariLor
{
    /// <summary>
    /// 二维坐标
    /// </summary>
    public class TwoDimCoordinate : INE
    {
        /// <summary>
        /// 北分量N
        /// </summary>
        public virtual double N { get; set; }
        /// <summary>
        /// 东分量E
        /// </summary>
        public virtual double E { get; set; }


        /// <summary>
        /// 自定义二位坐标
        /// </summary>
        public TwoDimCoordinate()
        {
        }



    }
    /// <summary> 
    /// 坐标
    /// </summary>
    public class Coordinate : TwoDimCoordinate, ICoordinate
    {
        /// <summary>
        /// Builds a new NE on each read, so changes made to it do not flow back into this
        /// coordinate.
        /// </summary>
        public NE NE { get { return new RoadDesign.NE(N, E); } }
        /// <summary>
        /// 构建一个新的坐标系
        /// </summary>
        public Coordinate() { }
        /// <summary>
        /// 根据平面投影坐标新建坐标
        /// </summary>
        /// <param name="n">北分量N</param>
        /// <param name="e">东分量E</param>
        public Coordinate(double n, double e)
        {
            N = n;
            E = e;
        }
        /// <summary>
        /// Z stays 0 because an IXY has only X and Y; X becomes E and Y becomes N.
        /// </summary>
        public Coordinate(IXY xyz)
        {
            N = xyz.Y;
            E = xyz.X;
        }
        /// <summary>
        /// 根据空间投影坐标新建坐标
        /// </summary>
        /// <param name="n">北分量N</param>
        /// <param name="e">东分量E</param>
        /// <param name="z">高程分量Z</param>
        public Coordinate(double n, double e, double z)
        {
            N = n;
            E = e;
            Z = z;
        }
        public XYZ ToXYZ()
        {
            return new XYZ(this);
        }
        public Coordinate(XYZ xyz)
        {
            // A null XYZ yields a coordinate at (0, 0, 0) instead of throwing.
            if (xyz == null)
            {
                return;
            }
            N = xyz.Y;
            E = xyz.X;
            Z = xyz.Z;
        }

        /// <summary>
        /// Drops the height, so the result has Z equal to 0.
        /// </summary>
        public Coordinate GetNE()
        {
            return new Coordinate(N, E);
        }
        /// <summary>
        /// Index 0 is E, 1 is N and 2 is Z, the order ToArray writes, so Coordinate(c.ToArray())
        /// reproduces c; arrays shorter than three entries throw IndexOutOfRangeException.
        /// </summary>
        public Coordinate(double[] xyz)
        {
            N = xyz[1];
            E = xyz[0];
            Z = xyz[2];
        }
        public Coordinate(ICoordinate coordinate)
        {
            N = coordinate.N;
            E = coordinate.E;
            Z = coordinate.Z;
        }

        public double[] ToArray()
        {
            return new double[] { E, N, Z };
        }
        public double[] ToNEZArray()
        {
            return new double[] { N, E, Z };
        }
        /// <summary>
        /// 垂直坐标
        /// </summary>
        public virtual double Z { get; set; }
        #region 重载运算符



        /// <summary>
        /// 加法
        /// </summary>
        /// <param name="c1">被加项</param>
        /// <param name="c2">加数项</param>
        /// <returns>各项相应元素相加获得的新坐标</returns>
        public static Coordinate operator +(Coordinate c1, ICoordinate c2)
        {
            return new Coordinate { N = c1.N + c2.N, E = c1.E + c2.E, Z = c1.Z + c2.Z };
        }

        /// <summary>
        /// 减法
        /// </summary>
        /// <param name="c1">被减项</param>
        /// <param name="c2">减数项</param>
        /// <returns>被减项减去减数项，各项相应元素相抵获得的新坐标</returns>
        public static Coordinate operator -(Coordinate c1, ICoordinate c2)
        {
            return new Coordinate { N = c1.N - c2.N, E = c1.E - c2.E, Z = c1.Z - c2.Z };
        }



        /// <summary>
        /// 坐标N，E交换 
        /// </summary>
        /// <returns></returns>
        public Coordinate ExchangeNE()
        {
            // Passing E as the n argument swaps the plane axes and keeps Z, e.g. (N 3, E 5, Z 1)
            // becomes (N 5, E 3, Z 1).
            return new Coordinate(this.E, this.N, this.Z);
        }

        /// <summary>
        /// 除法
        /// </summary>
        /// <param name="c1">坐标</param>
        /// <param name="c2">除数</param>
        /// <returns>坐标除以除数得到的新坐标</returns>
        public static Coordinate operator /(Coordinate c1, double c2)
        {
            return new Coordinate { N = c1.N / c2, E = c1.E / c2, Z = c1.Z / c2 };
        }

        /// <summary>
        /// 数乘
        /// </summary>
        /// <param name="k">系数</param>
        /// <param name="c2">坐标</param>
        /// <returns>系数乘坐标得到的新坐标</returns>
        public static Coordinate operator *(double k, Coordinate c2)
        {
            return new Coordinate { N = k * c2.N, E = k * c2.E, Z = k * c2.Z };
        }



        /// <summary>
        /// 乘法
        /// </summary>
        /// <param name="c1">坐标1</param>
        /// <param name="c2">坐标2</param>
        /// <returns>坐标1与坐标2的乘积</returns>
        public static double operator *(Coordinate c1, ICoordinate c2)
        {

            // Coordinate times ICoordinate is the dot product, not a component-wise product; for
            // example (1, 2, 3) with (4, 5, 6) gives 4 + 10 + 18 = 32.
            return c1.N * c2.N + c1.E * c2.E + c1.Z * c2.Z;
        }

        /// <summary>
        /// 求线长度
        /// </summary>
        /// <returns></returns>
        public double GetLenght()
        {
            Coordinate c = this;
            return Math.Sqrt(c.N * c.N + c.E * c.E + c.Z * c.Z);
        }
        /// <summary>
        /// 获取单位化坐标
        /// </summary>
        /// <returns></returns>
        public Coordinate GetUnit()
        {
            // Scales by the reciprocal of the length; (N 3, E 4, Z 0) has length 5 and gives (0.6,
            // 0.8, 0). A zero-length coordinate gives 1/0 = infinity multiplied by 0, so its
            // components come out NaN.
            return (1 / GetLenght()) * this;
        }
        /// <summary>
        /// 求两者的距离
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public double DistanceTo(Coordinate other)
        {
            return VectorTool.GetTwoCoordinateDistance(this, other);
        }
        /// <summary>
        /// 获取离当前最近的点
        /// </summary>
        /// <param name="others"></param>
        /// <returns></returns>
        public (Coordinate Nearest, double Distance) GetNearest(IEnumerable<Coordinate> others)
        {
            // Starting at double.MaxValue lets any finite distance replace it; an empty sequence
            // returns (null, double.MaxValue). The strict < keeps the earliest of several equally
            // near points.
            var minDistance = double.MaxValue;
            Coordinate nearest = null;
            foreach (var otherPt in others)
            {
                var d = this.DistanceTo(otherPt);
                if (d < minDistance)
                {
                    minDistance = d;
                    nearest = otherPt;
                }
            }
            return (nearest, minDistance);
        }
        #endregion


    }
}
