namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 管片姿态 计算类
    /// </summary>
    public class SegmentAtt
    {
        /// <summary>
        /// 中线偏差量
        /// </summary>
        public double YDiff { get; set; }
        /// <summary>
        /// 中线高程偏差量
        /// </summary>
        public double HDiff { get; set; }


        /// <summary>
        /// 里程
        /// </summary>
        public double Mileage { get; set; }

        /// <summary>
        /// 隧道中线设计坐标N
        /// </summary>
        public double TunnelCenterDesignN { get; set; }

        /// <summary>
        /// 隧道中线设计坐标E
        /// </summary>
        public double TunnelCenterDesignE { get; set; }


        /// <summary>
        /// 隧道中线设计坐标Z
        /// </summary>
        public double TunnelCenterDesignZ { get; set; }
    }
}
