/*
 * Stores per-task custom settings in fmos_taskselfdefineargs as up to 1000 characters of text.
 * ArgsType, an int that defaults to 0, tells kinds of record apart.
 */
using FreeSqlEx;
using FreeSql.DataAnnotations;
using FreeSql;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_taskselfdefineargs")]
    public class TaskSelfDefineArgs : IDentity
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        /// <summary>
        ///任务ID
        /// </summary>
        public long TaskId { get; set; } = -1;
        /// <summary>
        /// 存储一些额外数据，用户自定义数据，切换任务时，任务会恢复这些设置
        /// </summary>
        [Column(DbType = "varchar(1000)")]
        public string UserData { get; set; } = string.Empty;
        /// <summary>
        /// 用于辨别记录是什么类型的
        /// </summary>
        public int ArgsType { get; set; }
    }
}
