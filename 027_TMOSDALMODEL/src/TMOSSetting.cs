/*
 * Holds the persisted measurement settings, built on BaseTsMsSetting. It adds notification
 * switches, all on by default, and an automatic temperature and pressure flag. The three obsolete
 * properties and the AutoShutDowATRMode override are kept out of the table. SetDefalultValue sets
 * the name and a fixed set of tolerances. The GetCheckReadingDiffParam override also turns on the
 * horizontal-distance check from the setting.
 */
using System;
using System.ComponentModel;
using FreeSql.DataAnnotations;
using TMOS_DAL.MODEL;
using TsControlor.Model;
using TsControlor;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_setting")]
    public class TMOSSetting : BaseTsMsSetting, IDentity
    {
        /// <summary>
        /// AutoReport, AutoReportPath and RemoveDBNullRow are ignored by mapping, so their values
        /// exist only in memory.
        /// </summary>
        [Obsolete]
        [Column(IsIgnore = true)]
        public bool AutoReport { get; set; } = false;

        [Obsolete]
        [Column(IsIgnore = true)]
        public string AutoReportPath { get; set; } = "";

        [Obsolete]
        [Column(IsIgnore = true)]
        public bool RemoveDBNullRow { get; set; } = true;


        public bool IsNotifyOneChOverflow { get; set; } = true;

        public bool IsNotifyPointReadingDiffOverFlow { get; set; } = true;

        public bool IsNotifyOneCycOrgldOverflow { get; set; } = true;

        public bool IsNotifyNewestCycSendFail { get; set; } = true;

        public bool IsNotifyCycCalFail { get; set; } = true;

        [Description("自动设置温度和气压")]
        public bool IsAutoSetTempAndPress { get; set; } = false;

        public TMOSSetting() { }

        /// <summary>
        /// Sets Name to the given project name, the distance reading count to 1 and the six
        /// difference limits to 30. Every other inherited setting keeps its current value.
        /// </summary>
        public void SetDefalultValue(string ProjectName)
        {
            Name = ProjectName;

            GetSdTimes = 1;
            HarReadingDiff = 30;
            VarReadingDiff = 30;
            HalfChRegZeroDiff = 30;
            BetweenCh2CDiff = 30;
            BetweenChRegZeroDiff = 30;
            BetweenChIndexErrorDiff = 30;
        }

        [Column(IsIdentity = true, IsPrimary = true)]
        public Int64 ID { get; set; }



        /// <summary>
        /// Only delegates to the base property; the override exists so that IsIgnore can keep it
        /// out of the table.
        /// </summary>
        [Column(IsIgnore = true)]
        public override bool AutoShutDowATRMode { get => base.AutoShutDowATRMode; set => base.AutoShutDowATRMode = value; }



        /// <summary>
        /// Starts from the base parameters, then sets CheckHddiff from the inherited
        /// IsHdGrossErrorCheck so the horizontal-distance check follows that setting.
        /// </summary>
        public override CheckReadingDiffParam GetCheckReadingDiffParam()
        {
            CheckReadingDiffParam cp = base.GetCheckReadingDiffParam();

            cp.CheckHddiff = IsHdGrossErrorCheck;
            return cp;
        }
    }
}
