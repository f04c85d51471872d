namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// One station line entry with N/E/Z coordinates. The station name must not contain a comma,
    /// per its own comment.
    /// </summary>
    public class TsLineStation
    {
        /// <summary>
        /// 站名,英文逗号不可在站名中出现
        /// </summary>
        public string StationName { get; set; }
        /// <summary>
        /// 北坐标
        /// </summary>
        public double N { get; set; }
        /// <summary>
        /// 东座标
        /// </summary>
        public double E { get; set; }
        /// <summary>
        /// 高程
        /// </summary>
        public double Z { get; set; }
        /// <summary>
        /// 磁带仪器高（网测模式）
        /// </summary>
        public double StationHeight { get; set; }
        public TsLineStation() { }
    }
}
