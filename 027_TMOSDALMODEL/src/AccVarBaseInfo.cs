/*
 * Holds one point's accumulation base settings: the base cycle, whether accumulated values are
 * inherited from another point and from which cycle, and the task and point IDs it belongs to.
 * Properties with ProAttribute carry the display name for their column. Properties marked
 * Column(IsIgnore = true) stay in memory and are not mapped by FreeSql.
 */
using System.ComponentModel;
using QuariLor;
using TsControlor;
using System.Runtime.CompilerServices;
using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    public class AccVarBaseInfo : IPointBaseCycInfo
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
        /// <summary>
        /// 点名
        /// </summary>
        [ProAttribute(DisplayName = "点名")]
        public string POINT_NAME { get; set; } = string.Empty;

        /// <summary>
        /// 基准周期
        /// </summary>
        [Column(IsIgnore = true)]
        public int BaseCyc { get; set; } = -1;
        /// <summary>
        /// 基准周期(字符串形式)
        /// </summary>
        [ProAttribute(DisplayName = "基准周期")]
        public string BaseKey { get; set; } = "1";

        /// <summary>
        /// 是否继续累积量
        /// </summary>
        [ProAttribute(DisplayName = "继承累积量")]
        public bool InheritAc { get; set; } = false;
        /// <summary>
        /// This is the stored string form of the inherited cycle. InheritCYC below is a separate
        /// unmapped int, and nothing in this class keeps the two in step. BaseKey and BaseCyc are
        /// likewise separate.
        /// </summary>
        [ProAttribute(DisplayName = "继承周期")]
        public string InheritCyc { get; set; } = "-1";
        [Column(IsIgnore = true)]
        public int InheritCYC { get; set; } = -1;
        /// <summary>
        /// 继承的点名
        /// </summary>
        [ProAttribute(DisplayName = "继承点的点名")]
        public string InheritPoint { get; set; } = string.Empty;

        /// <summary>
        /// This is worked out from InheritAc on each read and never stored: true gives 是 and false
        /// gives 否.
        /// </summary>
        [Column(IsIgnore = true)]
        public string InheritAcStr => this.InheritAc ? "是" : "否";

        /// <summary>
        /// 任务ID
        /// </summary>
        [ProAttribute(DisplayName = "任务ID")]
        public long TaskId { get; set; } = -1;

        /// <summary>
        /// 点的基准数据ID
        /// </summary>
        [ProAttribute(DisplayName = "点ID")]
        public long PointId { get; set; } = -1;

        /// <summary>
        /// 继承的点对应的的学习点的ID
        /// </summary>
        [ProAttribute(DisplayName = "继承点的学习点的ID")]
        public long InheritPointId { get; set; } = -1;
        /// <summary>
        /// 该点是否选中了记录
        /// </summary>
        private bool isChoosed = false;
        /// <summary>
        /// 该点是否选中了记录
        /// </summary>
        [Column(IsIgnore = true)]
        public bool IsChoosed
        {
            get
            {
                return isChoosed;
            }
            // The setter raises no change notification, so a bound view does not refresh when the
            // value changes.
            set
            {
                isChoosed = value;
            }
        }
    }
}
