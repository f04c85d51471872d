using System;

namespace QuariLor.RoadDesign
{
    /// <summary>
    /// X0Y0坐标系下的道路点的值（仅存储升浩标）
    /// </summary>
    /// <remarks>
    /// <para>X0 Y0坐标系：X0向左（车相对道路前进方向），Y0向前</para>
    /// <para>仅存储升浩标</para></remarks>
    public class RoadXYPoint : NE
    {
        /// <summary>
        /// N，E坐标值是否可以取到
        /// </summary>
        public bool IsNEAvaliable { get; set; } = true;

        /// <summary>
        /// 计算NE时发生的错误
        /// </summary>
        public Exception NeException { get; set; } = null;

        /// <summary>
        /// 构造
        /// </summary>
        public RoadXYPoint()
        {
        }

        /// <summary>
        /// 构造
        /// </summary>
        public RoadXYPoint(double x, double y) : base(x, y)
        {
        }

        /// <summary>
        /// 里程处切线方向角 单位：当前采用的角度单位
        /// </summary>
        public double TangentAzimuth { get; set; }
    }

    /// <summary>
    /// 携带高程的道路点
    /// </summary>
    public class RoadXYZPoint : RoadXYPoint
    {
        /// <summary>
        /// 计算高程时出现的异常
        /// </summary>
        public Exception HException { get; set; }

        /// <summary>
        /// 高程
        /// </summary>
        public double H { get; set; }

        /// <summary>
        /// H值是否可以取到
        /// </summary>
        public bool IsHAvaliable { get; set; } = true;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="point">平面点</param>
        /// <param name="h">高程</param>
        public RoadXYZPoint(RoadXYPoint point, double h)
        {
            // A null plane point leaves N and E at 0 and marks them unavailable; H is still set.
            if (point != null)
            {
                N = point.N;
                E = point.E;
            }
            else
            {
                IsNEAvaliable = false;
            }
            H = h;
            this.TangentAzimuth = point?.TangentAzimuth ?? 0;
        }
    }
}
