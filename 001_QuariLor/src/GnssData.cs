namespace QuariLor
{
    /// <summary>
    /// 惯导
    /// </summary>
    public struct GnssData
    {
        /// <summary>
        /// 位置
        /// </summary>
        public LLH Pos { get ;set; }

        /// <summary>
        /// 地速 E
        /// </summary>
        public double VE { get; set; }

        /// <summary>
        /// 地速 N
        /// </summary>
        public double VN { get; set; }

        /// <summary>
        /// 地速 UP
        /// </summary>
        public double VZ { get; set; }

        public double PcTime { get; set; }
    }

    /// <summary>
    /// LLH is a class, so a default GnssData has a null Pos and copies of a GnssData share one LLH
    /// instance.
    /// </summary>
    public class LLH
    {
        /// <summary>
        /// 纬度
        /// </summary>
        public double Latitude { get; set; }

        /// <summary>
        /// 经度
        /// </summary>
        public double Longitude { get; set; }

        /// <summary>
        /// 高度
        /// </summary>
        public double Height { get; set; }
    }
}
