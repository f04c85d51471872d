namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 对向观测的 水平距离记录
    /// </summary>
    public class HdOppTeam
    {
        /// <summary>
        /// The station names identify the two ends of a pair of opposite observations.
        /// </summary>
        public string St1 { get; set; }
        public string St2 { get; set; }
        /// <summary>
        /// st1 到 st2的水平距离
        /// </summary>
        public double St1ToSt2Hd { get; set; }
        /// <summary>
        /// st2 到 st1的水平距离
        /// </summary>
        public double St2ToSt1Hd { get; set; }
    }
}
