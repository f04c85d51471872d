namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 隧道断面偏差
    /// </summary>
    public class TunnelSectionDiff : MileageBiasdH
    {
        /// <summary>
        /// 测量橫坐标
        /// </summary>
        public double MeasureY { get; set; }

        /// <summary>
        /// 测量高程
        /// </summary>
        public double MeasureH { get; set; }

        /// <summary>
        /// 设计横坐标
        /// </summary>
        public double DesignY { get; set; }

        /// <summary>
        /// 设计高程
        /// </summary>
        public double DesignH { get; set; }

        /// <summary>
        /// 后视点长度
        /// </summary>
        public double LenghtDiff { get; set; }

        /// <summary>
        /// 后视点切线方向和隧道测量xy连线与=Angle
        /// </summary>
        public double Angle { get; set; }
    }
}
