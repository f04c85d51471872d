namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 报表数据
    /// </summary>
    public interface IReportData
    {
        /// <summary>
        /// id
        /// </summary>
        long ID { get; set; }

        /// <summary>
        /// 点ID
        /// </summary>
        long PointId { get; set; }

        /// <summary>
        /// 任务ID
        /// </summary>
        long TaskId { get; set; }

        /// <summary>
        /// 周期
        /// </summary>
        int CYC { get; set; }

        /// <summary>
        /// 点名称
        /// </summary>
        string POINT_NAME { get; set; }


    }
}
