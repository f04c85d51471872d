/*
 * Stores one warning raised during an observation: cycle, CH, point, face, time, task, point and
 * station IDs, plus the result code. The OriginalData constructor copies those fields from a raw
 * reading. WarmMsg is not copied and keeps its initializer value. Clone makes a shallow copy.
 */
using System;
using FreeSql.DataAnnotations;
using TMOS_DAL.MODEL;
using TsControlor;
using AlveTix;
using TsControlor.CMD;


namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_warmdata")]
    public class WarmData : IDentity
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public Int64 ID { get; set; }

        public Int32 CYC { get; set; } = 0;

        public Int32 CH { get; set; } = 0;

        public String POINT_NAME { get; set; } = string.Empty;

        /// <summary>
        /// Neither constructor changes this, so code that creates a WarmData must set WarmMsg for a
        /// different result.
        /// </summary>
        public ExecuteResult WarmMsg { get; set; } = ExecuteResult.角通常观测模式下的水平角或垂直角绝对值超限;

        public TMC_FACE Face { get; set; } = TMC_FACE.TMC_FACE_LEFT;


        [Column(DbType = "datetime")]
        public DateTime Time { get; set; } = DateTime.Now;

        public Int64 TaskId { get; set; } = -1;

        public Int64 PointId { get; set; } = -1;


        public String StationName { get; set; } = string.Empty;

        public Int64 StationId { get; set; } = -1;

        public WarmData() { }

        public WarmData(OriginalData od)
        {
            POINT_NAME = od.POINT_NAME;
            CYC = od.CYC;
            CH = od.CH;
            StationName = od.StationName;
            StationId = od.StationId;
            Face = od.Face;
            // The reading's SEARCH_TIME replaces the DateTime.Now default, so the warning carries
            // the observation time rather than the creation time.
            Time = od.SEARCH_TIME;
            TaskId = od.TaskId;
            PointId = od.PointId;
        }

        public WarmData Clone()
        {
            return (WarmData)this.MemberwiseClone();
        }
    }
}
