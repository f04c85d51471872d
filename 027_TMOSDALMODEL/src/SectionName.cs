/*
 * Maps only the name, task and identity columns of fmos_section, the same table Section uses,
 * which gives a narrower row for reading section names by task.
 */
using FreeSql.DataAnnotations;
using FreeSqlEx;
using QuariLor;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 完整的断面数据
    /// </summary>
    [SimplifiedTableAttribute]
    [Table(Name = "fmos_section")]
    public class SectionName : IDentity
    {
       
        /// <summary>
        /// 断面名
        /// </summary>      
        public string NAME { get; set; } = string.Empty;

        /// <summary>
        /// 所属任务
        /// </summary>
        public long TaskId { get; set; } = -1;

        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
    }
}
