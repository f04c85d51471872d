/*
 * A row of fmos_timetask holding the inherited timing settings plus CH, which defaults to 2 and
 * appears in DateTask's label. HaveMsToday and TargetExcuteTime are overridden only to keep these
 * runtime values out of the table.
 */
using System;
using AlveTix.OtherModel;
using QuariLor;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 时间任务
    /// </summary>
    [FreeSql.DataAnnotations.Table(Name = "fmos_timetask")]
    public class TimeTask:BaseTimeTask,IDentity
    {
        public int CH { get; set; } = 2;

        public TimeTask()
        {
        }

        [FreeSql.DataAnnotations.Column(IsPrimary = true, IsIdentity = true)]
        public long ID { get; set; }

        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public override bool HaveMsToday { get => base.HaveMsToday; set => base.HaveMsToday = value; }
        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public override DateTime TargetExcuteTime { get => base.TargetExcuteTime; set => base.TargetExcuteTime = value; }
    }
}
