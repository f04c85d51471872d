/*
 * Stores per task, in fmos_taskrunobserversetting, an observer's name and up to 1000 characters of
 * user data. The alias is kept only in memory.
 */
using Newtonsoft.Json;
using FreeSql.DataAnnotations;
using FreeSql;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_taskrunobserversetting")]
    public class TaskRunObserverSetting : IDentity
    {
        //任务运行观察者设置类，存储用户自定义的观察者监视器，让不同的监视器可以用不同的方式呈现
        public long ID { get; set; }
        public long TaskId { get; set; } = -1;

        public string ObserverName { get; set; }

        [Column(IsIgnore = true)]
        public string ObserverAlias { get; set; }

        [Column(DbType = "varchar(1000)")]
        public string UserData { get; set; }
    }


}
