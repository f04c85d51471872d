namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    /// <summary>
    /// 断面椭圆的拟合数据（Frm_AddEllipseBySectionsSetting 数据源下拉框的序号）
    /// </summary>
    public enum FitDataMode
    {
        /// <summary>
        /// 测点坐标
        /// </summary>
        测量数据 = 0,
        /// <summary>
        /// 平差计算的周期坐标
        /// </summary>
        平差计算 = 1,
    }

    /// <summary>
    /// 断面椭圆的投影模式（投影模式下拉框的序号）；其余序号为多周期多断面
    /// </summary>
    public enum PlaneProjectMode
    {
        /// <summary>
        /// 单周期多断面
        /// </summary>
        时间 = 0,
    }
}
