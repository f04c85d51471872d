/*
 * Holds one stored registration for automatic report output, mapped by FreeSql to
 * fmos_autoreportregist with an auto-increment primary key. The setting, task and team links
 * default to -1 and the text fields to empty, so a new row links to nothing until they are
 * assigned.
 */
using FreeSql.DataAnnotations;
using System;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_autoreportregist")]
    public class AutoReportRegist : IDentity
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }


        public string SettingName { get; set; } = "";

        public long SettingId { get; set; } = -1;
        public string ReportName { get; set; } = "";
        public long TaskId { get; set; } = -1;


        public bool RemoveDBNullRow { get; set; } = false;

        public int CycRange { get; set; } = 1;

        public long TeamId { get; set; } = -1;

        public bool IsOutPutChart { get; set; } = false;

        public string UserData { get; set; } = String.Empty;

        public bool IsUsePointNameReplace { get; set; } = false;
        public bool IsUseOutputFilter { get; set; } = false;

        public AlarmLeval FilterLevel { get; set; } = AlarmLeval.Thrid;

        /// <summary>
        /// IsIgnore keeps TeamName out of the table, so it is never saved and has to be filled in
        /// code after a row is loaded.
        /// </summary>
        [Column(IsIgnore = true)]
        public string TeamName { get; set; } = String.Empty;

    }
}
