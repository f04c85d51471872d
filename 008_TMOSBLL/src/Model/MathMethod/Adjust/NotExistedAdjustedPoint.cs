namespace TMOS_BLL.Model.MathMethod.Adjust
{
    /// <summary>
    /// 观测值为存在的平差成果的点
    /// </summary>
    public class NotExistedAdjustedPoint
    {
        /// <summary>
        /// 点名
        /// </summary>
        public string PointName { get; set; }

        /// <summary>
        /// 观测轮次
        /// </summary>
        public int Cyc { get; set; }

        /// <summary>
        /// 点Id
        /// </summary>
        public long PointId { get; set; }
    }
}
