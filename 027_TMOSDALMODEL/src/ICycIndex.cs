namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 周期信息
    /// </summary>
    [System.ComponentModel.Description("TSCFREE用到")]
    public interface ICycIndex
    {
        /// <summary>
        /// 当前周期
        /// </summary>
        int CYC { get; set; }
    }
}
