namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 处理导线网的一些限差
    /// </summary>
    public interface ITraverseRestrict : IOneChDataRestrict
    {

        /// <summary>
        /// 导线最大长度
        /// </summary>
        double MaxTraverseLenght { get; }

        /// <summary>
        /// 导线平均长度
        /// </summary>
        double AvgTraverseLenght { get; }

        /// <summary>
        /// 方向观测中误差
        /// </summary>
        double HarMeanError { get; }

        /// <summary>
        /// 平距最差测回
        /// </summary>
        double AvgHdMeanError { get; }

        /// <summary>
        /// 相对观测中误差
        /// </summary>
        double RelativeHdMeanError { get; }

        /// <summary>
        /// 方位角闭合差限差
        /// </summary>
        double AzimuthClosureError { get; }

        /// <summary>
        /// 边长 相对闭合差限差
        /// </summary>
        double TraRelatClosureError { get; }
        /// <summary>
        /// Limit on the horizontal distance difference between rounds. All limits here are
        /// get-only, so one checking run cannot change its tolerances.
        /// </summary>
        double BetweenChHdDiff { get; }

        /// <summary>
        /// 两测回之间的方向观测值差值
        /// </summary>
        double HarDiffBetweenCh { get; }

        /// <summary>
        /// 测回之间的指标差
        /// </summary>
        int BetweenChIndexErrorDiff { get; }

        /// <summary>
        /// 测回之间的天顶距 互差限差
        /// </summary>
        double VarDiffBetweenCh { get; }
    }
}
