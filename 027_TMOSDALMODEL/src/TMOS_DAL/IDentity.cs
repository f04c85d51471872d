namespace TMOS_DAL
{
    /// <summary>
    /// 主键
    /// </summary>
    public interface IDentity
    {
        /// <summary>
        /// 获取或设置ID
        /// </summary>
        long ID { get; set; }


    }
}
