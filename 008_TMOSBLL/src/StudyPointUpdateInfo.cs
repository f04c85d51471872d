/*
 * Carries a control point's new N, E, Z and target height, together with the task, point and cycle
 * they belong to; TaskId and PointId start at -1 until assigned.
 */
using AlveTix.OtherModel;
using System.ComponentModel;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    /// <summary>
    /// 控制点更新信息，写在 FMOS_StudyPoint表的UserData中
    /// </summary>
    public class StudyPointUpdateInfo
    {
        public long TaskId { get; set; } = -1;

        public long PointId { get; set; } = -1;

        public double NewN { get; set; }

        public double NewE { get; set; }

        public double NewZ { get; set; }

        public double NewTargetHeight { get; set; }

        /// <summary>
        /// 是否是由程序自动更新的
        /// </summary>
        [Description("是否是由程序自动更新的")]
        public bool IsAutoUpdate { get; set; } = false;

        public int UpdateAtCyc { get; set; }

    }
}
