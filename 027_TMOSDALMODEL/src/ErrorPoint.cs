/*
 * Records one missed or failed measurement in fmos_errorpoint: the point and station, the cycle
 * and round, the time, a reason code, a detailed result and the task, point and station IDs. A
 * record is either created empty or filled from an OriginalData reading. The Chinese text of the
 * reason is worked out when read and is not stored.
 */
using FreeSql.DataAnnotations;
using QuariLor;
using System;
using TsControlor;
using TsControlor.CMD;
using TsControlor.Model;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_errorpoint")]
    public class ErrorPoint : IDentity
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
        /// <summary>
        /// 点名
        /// </summary>
        [ProAttribute(DisplayName = "漏测点名")]
        public string POINT_NAME { get; set; } = string.Empty;
        /// <summary>
        /// 测站名
        /// </summary>
        [ProAttribute(DisplayName = "测站标记")]
        public string StationName { get; set; } = string.Empty;
        /// <summary>
        /// 错误发生周期
        /// </summary>
        [ProAttribute(DisplayName = "错误发生周期")]
        public int CYC { get; set; } = -1;
        /// <summary>
        /// 错误发生测回
        /// </summary>
        [ProAttribute(DisplayName = "错误发生测回")]
        public int CH { get; set; } = -1;
        /// <summary>
        /// 误差发生时间
        /// </summary>
        [ProAttribute(DisplayName = "测量时间")]
        [Column(DbType ="datetime")]
        public DateTime Time { get; set; } = DateTime.Now;
        /// <summary>
        /// 错误原因
        /// </summary>
        public ErrorReason ErrorReson { get; set; } = ErrorReason.未知;
        /// <summary>
        /// 是不是粗差，如果是粗差，就不允许这些点参与同步
        /// </summary>
        public bool IsBc { get; set; } = false;


        /// <summary>
        /// 任务ID
        /// </summary>
        public long TaskId { get; set; } = -1;
        /// <summary>
        /// 记录下这个点的在点表中的ID
        /// </summary>
        public long PointId { get; set; } = -1;
        /// <summary>
        /// 记录下这个点的测站信息在点表中的ID
        /// </summary>
        public long StationId { get; set; } = -1;
        /// <summary>
        /// This property is marked obsolete and unmapped, so it is never stored.
        /// </summary>
        [Obsolete]
        [Column(IsIgnore = true)]
        public long TeamId { get; set; } = -1;

        public ErrorPoint Clone()
        {
            // MemberwiseClone makes a shallow copy: value fields are duplicated, but
            // reference-type members are shared by both copies.
            return (ErrorPoint)this.MemberwiseClone();
        }
        /// <summary>
        /// 获取错误原因的汉字表示
        /// </summary>
        [Column(IsIgnore = true)]
        public string ErrorResonCHN { get => ErrorResonToChn.ToStringChn(this.ErrorReson); }
        /// <summary>
        /// 详细的错误
        /// </summary>
        public ExecuteResult ErrorDetail { get; set; } = ExecuteResult.Unknown;
        /// <summary>
        /// Keeps all defaults: CYC, CH and the IDs are -1, and Time is the moment of creation.
        /// </summary>
        public ErrorPoint() { }
        /// <summary>
        /// Copies the name, cycle, round, search time, station name and the three IDs from the
        /// reading. ErrorReson, ErrorDetail and IsBc keep their defaults and must be set afterwards
        /// if known.
        /// </summary>
        public ErrorPoint(OriginalData m) { POINT_NAME = m.POINT_NAME; CYC = m.CYC; CH = m.CH; Time = m.SEARCH_TIME; StationName = m.StationName; TaskId = m.TaskId; PointId = m.PointId; StationId = m.StationId; }
    }
}
