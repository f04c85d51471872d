/*
 * Logs each update of a study point's values in fmos_StudyPointUpDateRecord: old and new N, E, Z
 * and target height, the cycle and time of the update, and whether it was automatic. The two
 * indexes support lookups by task, point and cycle, or by task and cycle alone. The differences
 * dN, dE and dZ are worked out on read.
 */
using System;
using System.ComponentModel;
using FreeSql.DataAnnotations;
using FreeSqlEx;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_StudyPointUpDateRecord")]
    [Index("index1", "TaskId,PointId,UpdateAtCyc")]
    [Index("index2", "TaskId,UpdateAtCyc")]
    public class StudyPointUpDateRecord : IDentity
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
        public double NewN { get; set; } 
        public double NewE { get; set; }
        public double NewZ { get; set; } 
        public double OldN { get; set; } 
        public double OldE { get; set; }
        public double OldZ { get; set; } 
        /// <summary>
        /// New minus old, multiplied by 1000. For example, an OldN of 100.000 and a NewN of
        /// 100.0025 give a dN of 2.5. Equal values give 0.
        /// </summary>
        public double dN => (this.NewN - this.OldN) * 1000;
        public double dE => (this.NewE - this.OldE) * 1000;
        public double dZ => (this.NewZ - this.OldZ) * 1000;
        /// <summary>
        /// 是否为初次站点的描述
        /// </summary>
        [Column(IsIgnore = true)]
        [Obsolete]
        public bool IsFirstRecord { get; set; } 
        public long PointId { get; set; } = -1;

        /// <summary>
        /// 是否为程序自动更新的
        /// </summary>
        [Description("是否为程序自动更新的")]
        public bool IsAutoUpdate { get; set; } = false;

        /// <summary>
        /// 任务的ID
        /// </summary>
        public long TaskId { get; set; } = -1;
        /// <summary>
        /// 点名
        /// </summary>                
        [Column(IsIgnore = true)]
        public string POINT_NAME { get; set; } = string.Empty;



        /// <summary>
        /// 备注
        /// </summary>
        [Column(IsIgnore = true)]
        public string Remark { get; set; } 

        /// <summary>
        /// Target height before and after the update. Unlike the coordinates, no difference is
        /// derived for it.
        /// </summary>
        public double NewTargetHight { get; set; } = 0;
        public double OldTargetHight { get; set; } = 0;
        /// <summary>
        /// 在哪个周期更新的
        /// </summary>
        [Description("在哪个周期更新的")]
        public int UpdateAtCyc { get; set; } = -1;
        /// <summary>
        /// 更新时间
        /// </summary>
        [Column(DbType = "datetime")]
        public DateTime DateTime { get; set; } = DateTime.Now;
    }
}
