namespace QuariLor.TraverseNet.AdjustDataSimulator
{
    /// <summary>
    /// A route given only by the names of its two end points.
    /// </summary>
    public interface IMeasurePath
    {
        /// <summary>
        /// 路线起点
        /// </summary>
        string Point1 { get; set; }
        /// <summary>
        /// 另一端点
        /// </summary>
        string Point2 { get; set; }
    }
}
