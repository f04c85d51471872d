namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 一对水平距离相对值的均值
    /// 测量由A到B的距离为x，反测量由B到A的距离y.
    /// (x - y) / 2
    /// </summary>
    public class HdOppTeam
    {
        /// <summary>
        /// Station pair measured in both directions; the opposite distances are compared as
        /// (St1ToSt2Hd - St2ToSt1Hd) / 2.
        /// </summary>
        public string St1 { get; set; }
        public string St2 { get; set; }
        /// <summary>
        /// 从st1反射出去的距离
        /// </summary>
        public double St1ToSt2Hd { get; set; }
        /// <summary>
        /// 从st2反射出去的距离
        /// </summary>
        public double St2ToSt1Hd { get; set; }
    }
}
