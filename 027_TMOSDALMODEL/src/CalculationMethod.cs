using System;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 计算办法
    /// </summary>
    [Obsolete]
    public enum CalculationMethod
    {
        /// <summary>
        /// Value 4 is not used; the stored numbers must be kept as they are.
        /// </summary>
        DirectionNet = 0,
        SimpleQuasiSteady = 1,
        TraverseInfer = 2,
        QuasiSteady = 3,
        TraverseAdjust = 5,
        SigmaQuasiSteady = 6,
        FoundationSection = 7,
        SettlementFitting = 8,

        /// <summary>
        /// The same values under the adjustor class names (TaskExtend maps between the two).
        /// </summary>
        AutoSplitStAdjustor = DirectionNet,
        TMOSQuasiSteadyAdjustorSimple = SimpleQuasiSteady,
        TraverInferCalculator = TraverseInfer,
        TMOSQuasiSteadyAdjustor = QuasiSteady,
        TraverseAdjustor = TraverseAdjust,
        TMOSQuasiSteadyAdjustorSigma = SigmaQuasiSteady,
        CalFoundationSection = FoundationSection,
        SurfaceFittingAdjustor = SettlementFitting,
    }
}
