using FreeSql.DataAnnotations;
using QuariLor.TraverseNet.Adjust;
using System.ComponentModel;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 竖直角与水平角的改正数. 要经过多少个周期，才 进行改正。应该是做此 周期 时的改正数。
    /// <para>回退到某个周期时，应该消除掉该周期的 此 改正数.</para>
    /// </summary>
    [Table(Name = "fmos_hdvdharcorrection")]
    public class HdVdHarCorrection : BaseHdVdHarCorrection, IDentity
    {
        /// <summary>
        /// Correction for one point at one station. It applies from FromCyc, which defaults to 1,
        /// and is removed when the data is rolled back to that cycle.
        /// </summary>
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        /// <summary>
        /// 外键
        /// </summary>
        public long TaskId { get; set; }
        /// <summary>
        /// 外键
        /// </summary>
        public long StationId { get; set; }
        /// <summary>
        /// 外键
        /// </summary>
        public long PointId { get; set; }


        /// <summary>
        /// 从哪个周期开始
        /// </summary>
        [Description("从哪个周期开始")]
        public int FromCyc { get; set; } = 1;

        /// <summary>
        /// Shallow copy.
        /// </summary>
        public HdVdHarCorrection Clone()
        {
            return (HdVdHarCorrection)MemberwiseClone();
        }
    }
}
