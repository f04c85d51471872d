namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 计算距离时运行的参数
    /// </summary>
    public class DistanceAnalysisParmeters
    {
        /// <summary>
        /// 测距精度
        /// </summary>
        public InstrumentPrecision Precision { get; set; } = new InstrumentPrecision();
    }
}
