/*
 * Describes a pipe as a point on its axis, an axis direction and a radius (4 until set), and
 * measures how far points lie from that surface.
 */
using MathNet.Numerics.LinearAlgebra;
using System;

namespace QuariLor
{
    /// <summary>
    /// 管道类
    /// 经线坐标系就是北天东坐标系，E 北坐标， N 天空坐标， H 垂直坐标
    /// </summary>
    public class Tunnel
    {
        public Coordinate Start { get; set; } = new Coordinate();//起点坐标，管道所在经线上的三维坐标点

        public Coordinate DirectionVector { get; set; }= new Coordinate();//方向向量，在北天东坐标系向量

        public double Radius { get; set; } = 4;//半径

        public Coordinate  GetVector()
        {
            return DirectionVector;
        }

        public Coordinate GetCenter()
        {
            return Start;
        }

        /// <summary>
        /// 沿管道中心线的坐标点集合
        /// </summary>
        public Coordinate[] GetLineThroughCenter()
        {
            return VectorTool.GetCoordinatesAlongVector(GetVector(), GetCenter(), 1d);
        }

        /// <summary>
        /// 每个点到空间直线的距离于管半径的差
        /// </summary>
        /// <param name="points">点集合</param>
        /// <returns>返回差，与点集合等长</returns>
        public double[] GetdR(ICoordinate[] points)
        {
            double[] dR = new double[points.Length];
            for (int i = 0; i < dR.Length; i++)
            {
                // Distance is to the infinite line through Start and Start + DirectionVector, so
                // DirectionVector must be nonzero; with radius 4, points 5 or 3 from the line both
                // give 1 because the difference is taken as absolute.
                dR[i] = System.Math.Abs(VectorTool.GetDistancToVector(points[i], Start, CoordinateExtend.Add(Start, DirectionVector)) - Radius);
            }
            return dR;
        }
    }
}
