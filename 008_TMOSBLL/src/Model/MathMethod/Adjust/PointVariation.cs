namespace TMOS_BLL.Model.MathMethod.Adjust
{
    /// <summary>
    /// 点位变化
    /// </summary>
    public class PointVariation
    {
        /// <summary>
        /// 点号
        /// </summary>
        public string POINT_NAME { get; set; }

        /// <summary>
        /// 测站名
        /// </summary>
        public string StationName { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        public long PointId { get; set; }

        /// <summary>
        /// 距离上个周期，坐标N的变化，平差值
        /// </summary>
        public double dN { get; set; }
        /// <summary>
        /// 距离上个周期，坐标E的变化，平差值
        /// </summary>
        public double dE { get; set; }
        /// <summary>
        /// 距离上个周期，坐标Z的变化，平差值
        /// </summary>
        public double dZ { get; set; }

        /// <summary>
        /// 距离上个周期，坐标N的变化，近似值
        /// </summary>
        public double dNSp { get; set; }
        /// <summary>
        /// 距离上个周期，坐标E的变化，近似值
        /// </summary>
        public double dESp { get; set; }
        /// <summary>
        /// 距离上个周期，坐标Z的变化，近似值
        /// </summary>
        public double dZSp { get; set; }

        /// <summary>
        /// 距离基准期，坐标N的变化，平差值
        /// </summary>
        public double dNBase { get; set; }
        /// <summary>
        /// 距离基准期，坐标E的变化，平差值
        /// </summary>
        public double dEBase { get; set; }
        /// <summary>
        /// 距离基准期，坐标Z的变化，平差值
        /// </summary>
        public double dZBase { get; set; }

        /// <summary>
        /// 距离基准期的天数
        /// </summary>
        public int DaysToBaseCyc { get; set; }
    }
}
