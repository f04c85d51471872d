/*
 * Adds an identity key and a reference name to an adjusted coordinate so that named reference
 * coordinates can be stored.
 */
using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    public class BaseReferCoordinate : AdjustCoordinate, IDentity
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
        /// <summary>
        /// 参考名称
        /// </summary>
        public string ReferName { get; set; } = string.Empty;
    }
}
