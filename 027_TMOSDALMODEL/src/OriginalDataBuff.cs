/*
 * Reuses every mapped member of OriginalData for a separate buffer table, fmos_orgldatabuff.
 */
using FreeSql.DataAnnotations;
using QuariLor.TraverseNet.Model;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 原始数据缓存。
    /// </summary>
    [Table(Name = "fmos_orgldatabuff")]
    public class OriginalDataBuff : OriginalData
    {
        /// <summary>
        /// MemberwiseClone copies the runtime type, so the copy is an OriginalDataBuff.
        /// </summary>
        public override BaseOriginalData Clone()
        {
            return (BaseOriginalData)MemberwiseClone();
        }

        public OriginalDataBuff() : base()
        {
        }
    }
}
