using System.ComponentModel;
using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// Connection settings of one data platform for a task. By default it targets the local host on
    /// port 8080 and waits 30000 ms, which is 30 s, between access attempts.
    /// </summary>
    [Table(Name = "fmos_taskcontrolplatforminfo")]
    public class TaskControlPlatformInfo : IDentity
    {
        /// <summary>
        /// ID
        /// </summary>
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
        /// <summary>
        /// 平台名称
        /// </summary>
        [Description("平台名称")]
        public string PlatformName { get; set; } = string.Empty;
        /// <summary>
        /// 平台URL
        /// </summary>
        [Description("平台url")]
        public string Url { get; set; } = string.Empty;
        /// <summary>
        /// 平台任务ID
        /// </summary>
        public long TaskId { get; set; } = -1;
        /// <summary>
        /// 平台IP
        /// </summary>
        public string Ip { get; set; } = "127.0.0.1";
        /// <summary>
        /// 平台端口号
        /// </summary>
        public int Port { get; set; } = 8080;
        /// <summary>
        /// 接入平台时，需要sleep的时间间隔，单位毫秒
        /// </summary>
        public int AccessInterval { get; set; } = 30000;
        /// <summary>
        /// 保存一些额外数据，算法连接平台时，保存了算法自身的名称
        /// </summary>
        [Column(DbType = "varchar(1000)")]
        public string UserData { get; set; } = string.Empty;
    }
}
