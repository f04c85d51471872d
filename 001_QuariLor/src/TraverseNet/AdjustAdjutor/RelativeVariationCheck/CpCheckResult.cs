namespace QuariLor.TraverseNet.AdjustAdjutor.RelativeVariationCheck
{
    /// <summary>
    /// 相对稳定性判别结果
    /// </summary>
    public class CpCheckResult
    {
        /// <summary>
        /// 时段N的控制点名
        /// </summary>
        public string POINT_NAME { get; set; }
        /// <summary>
        /// 第N时段
        /// </summary>
        public int CYC { get; set; }
        /// <summary>
        /// 在北方向上的相对位移值
        /// </summary>
        public double dN { get; set; }
        /// <summary>
        /// 在东方向上的相对位移值
        /// </summary>
        public double dE { get; set; }
        /// <summary>
        /// 垂直方向上大地高的相对位移值单位：mm
        /// </summary>
        public double dZ { get; set; }
    }
}
