namespace TMOS_BLL.Model
{
    /// <summary>
    /// 用于改变模型
    /// </summary>
    public enum VarModel
    {
        /// <summary>
        /// 采用的是本次变化
        /// </summary>
        This,

        /// <summary>
        /// 采用的是累计，有可能是从基准开始累计，也可能是从第一次开始累计
        /// </summary>
        Ac,
    }
}
