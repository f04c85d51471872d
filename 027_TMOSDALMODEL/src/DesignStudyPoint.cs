/*
 * Maps BaseCsPoint's members to the fmos_designstudypoint table, adding only an identity primary
 * key.
 */
using FreeSql.DataAnnotations;
using QuariLor;
using QuariLor.TraverseNet;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_designstudypoint")]
    /// <summary>
    /// 学习坐标值类
    /// </summary>
    public class DesignStudyPoint : BaseCsPoint, IDentity
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

      
        public DesignStudyPoint()
        {
        }
    }
}
