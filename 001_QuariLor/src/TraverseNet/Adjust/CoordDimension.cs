namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// The underlying values equal the number of axes, so casting to int gives the dimension count
    /// directly.
    /// </summary>
    public enum CoordDimension
    {
        /// <summary>
        /// 二维
        /// </summary>
        TWO = 2,
        /// <summary>
        /// 三维
        /// </summary>
        THREE = 3
    }
}
