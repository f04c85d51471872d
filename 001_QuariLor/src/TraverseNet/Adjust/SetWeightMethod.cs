namespace QuariLor.TraverseNet.Adjust
{
    using System.ComponentModel;
    /// <summary>
    /// 权的赋值方式，以此来确定方差矩阵
    /// </summary>
    public enum SetWeightMethod
    {
        /// <summary>
        /// SetWeightByAccuracyIndepend
        /// </summary>
        [Description("SetWeightByAccuracyIndepend")]
        AccuracyIndepend,

        /// <summary>
        /// SetWeightByCovariance
        /// </summary>
        [Description("SetWeightByCovariance")]
        Covariance,

        /// <summary>
        /// SetWeightByEqualRights
        /// </summary>
        [Description("SetWeightByEqualRights")]
        EqualRights,

        /// <summary>
        /// 沿用原有的权（TraverseAdjustor）
        /// </summary>
        ReadOldW
    }
}
