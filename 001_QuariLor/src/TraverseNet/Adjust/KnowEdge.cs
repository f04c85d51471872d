namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 已知边计算结果
    /// </summary>
    public class KnowEdge
    {
        /// <summary>
        /// Pt1 and Pt2 name the two known points; the height differences run from Pt1 to Pt2.
        /// </summary>
        public string Pt1 { get; set; }
        public string Pt2 { get; set; }
        /// <summary>
        /// 测量值，经对象观测高差运算、仪高运算后的值
        /// </summary>
        public double MeasureHD { get; set; }
        /// <summary>
        /// Pt1 Pt2 两已知点的高差
        /// </summary>
        public double KnownHD { get; set; }
    }
}
