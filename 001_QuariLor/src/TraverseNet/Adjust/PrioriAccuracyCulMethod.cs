namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 先验精度的一些配置
    /// </summary>
    public enum PrioriAccuracyCulMethod
    {
        /// <summary>
        /// 使用仪器指定的
        /// </summary>
        [System.ComponentModel.Description("使用仪器指定的")]
        UseInstrmentAcc,

        /// <summary>
        /// 每条数据单独指定
        /// </summary>
        [System.ComponentModel.Description("每条数据单独指定")]
        Specify
    }
}
