/*
 * Holds a task's email alert settings in fmos_taskemailsetting: recipient lists for end users and
 * for warning persons, and whether warning persons are always notified. It also sets whether
 * over-limit points are checked, at which alarm level (Thrid by default) and against what
 * percentage threshold (30 by default).
 */
using System.ComponentModel;
using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_taskemailsetting")]
    public class TaskEmailSetting : IDentity
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
        [Description("最终用户Email地址，用“;”分隔，可以是多个email")]
        public string UltimateCustomerEmails { get; set; }
        [Description("警告人Email地址，用“;”分隔，可以是多个email")]
        public string WarningPersonEmails { get; set; }
        /// <summary>
        /// 绑定任务ID
        /// </summary>
        public long TaskId { get; set; } = -1;
        [Description("是否总是发送给警告人")]
        public bool IsAlWaysSendToWarningPerson { get; set; } = false;
        [Description("是否检查超限点数量")]
        public bool IsCheckCycData { get; set; } = true;
        [Description("超限等级")]
        public AlarmLeval CheckAlarmLeval { get; set; } = AlarmLeval.Thrid;
        [Description("超限多少发出警告，并不发送给最终用户，仅仅发送给警告人")]
        public double MaxOverFlowPercentage { get; set; } = 30;


    }
}
