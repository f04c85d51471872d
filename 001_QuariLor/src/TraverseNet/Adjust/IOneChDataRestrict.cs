namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 只和一测回有关的限差
    /// </summary>
    public interface IOneChDataRestrict
    {
        /// <summary>
        /// 2C互差
        /// </summary>
        double DoubleCDiffInnerCh { get; }

        /// <summary>
        /// 读数差限差
        /// </summary>
        int HdReadingDiff { get; }
    }
}
