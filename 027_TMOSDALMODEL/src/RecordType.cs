namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 数据类型
    /// </summary>
    public enum RecordType
    {
        /// <summary>
        /// The numeric values are what get stored, so they must not be renumbered.
        /// </summary>
        OrglData = 0,

        ResultData = 1,

    }
}
