namespace QuariLor
{
    /// <summary>
    /// 带 “源” 的 平面坐标
    /// </summary>
    public class XYN : XY
    {
        /// <summary>
        /// 该平面坐标由这些坐标解算而来
        /// </summary>
        public object Src { get; set; }
    }
}
