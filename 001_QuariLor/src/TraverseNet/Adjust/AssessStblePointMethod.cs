namespace QuariLor.TraverseNet.Adjust
{
    using System.ComponentModel;
    /// <summary>
    /// 评估稳定点的方法
    /// </summary>
    [Description("评估稳定点的方法")]
    public enum AssessStblePointMethod
    {
        /// <summary>
        /// 使用高差差分析
        /// </summary>
        [Description("使用高差差分析")]
        BydVD,
        /// <summary>
        /// 使用平距差分析
        /// </summary>
        [Description("使用平距差分析")]
        BydHD
    }
}
