/*
 * Stores a point's distribution coefficients from BasePointDvd for one cycle compared with a base
 * cycle, in fmos_pointdvd. Each row is tied to a task, point and station, names the base direction
 * and flags whether the point is public or a control point. The composite index lists TaskId
 * first, then BaseCyc and CYC, so lookups that fix TaskId, or TaskId and BaseCyc, can use it.
 */
using FreeSql.DataAnnotations;
using FreeSqlEx;
using QuariLor.TraverseNet.Adjust;
using System.ComponentModel;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 点的分布系数
    /// </summary>
    [Table(Name = "fmos_pointdvd")]
    [Index("selfdefineIndex1", "TaskId,BaseCyc,CYC")]
    public class PointDvd : BasePointDvd, IDentity
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        /// <summary>
        /// 当前周期
        /// </summary>
        [Description("当前周期")]
        public int CYC { get; set; }
        /// <summary>
        /// 与哪个周期进行比较
        /// </summary>
        [Description("与哪个周期进行比较")]
        public int BaseCyc { get; set; }

        /// <summary>
        /// 外键
        /// </summary>
        public long PointId { get; set; }
        /// <summary>
        /// 外键
        /// </summary>
        public long StationId { get; set; }

        /// <summary>
        /// 外键
        /// </summary>
        public long TaskId { get; set; }

        /// <summary>
        /// 基准方向ID，也是dVdSubAvgdVd最小的那个
        /// </summary>
        [Description("基准方向ID，也是dVdSubAvgdVd最小的那个")]
        public long BaseDirId { get; set; }

        /// <summary>
        /// 是否 公共点
        /// </summary>
        public bool IsPublicPoint { get; set; } = false;
        /// <summary>
        /// 是否控制点
        /// </summary>
        public bool IsControlPoint { get; set; } = false;

        #region 不要的属性

        /// <summary>
        /// Har, Var and Sd stay usable in memory but are left out of the table.
        /// </summary>
        [Column(IsIgnore = true)]
        public override double Har { get => base.Har; set => base.Har = value; }
        [Column(IsIgnore = true)]
        public override double Var { get => base.Var; set => base.Var = value; }

        [Column(IsIgnore = true)]
        public override double Sd { get => base.Sd; set => base.Sd = value; }

        #endregion
    }
}
