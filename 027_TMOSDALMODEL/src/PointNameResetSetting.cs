/*
 * Stores point-name reset settings in fmos_pointnameresetsetting by adding an identity key to the
 * inherited settings.
 */
using TsControlor;
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet;
using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_pointnameresetsetting")]
    public class PointNameResetSetting : BasePointNameResetSetting,IDentity
    {


        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        public PointNameResetSetting Clone()
        {
            // Shallow copy, so reference-type members are shared with the original.
            return (PointNameResetSetting)this.MemberwiseClone();
        }
    }
}
