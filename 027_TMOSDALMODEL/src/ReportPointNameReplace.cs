/*
 * Stores point-name replacements for reports in fmos_reportpointnamereplace, adding only an
 * identity key to the inherited name-reset settings.
 */
using TsControlor;
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet;
using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_reportpointnamereplace")]
    public class ReportPointNameReplace : BasePointNameResetSetting,IDentity
    {

        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
    }
}
