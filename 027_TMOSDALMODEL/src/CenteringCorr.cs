/*
 * Centering correction that maps one point observed at a station onto another point, starting from
 * a given cycle. TMOSCenteringCorr adds the owning task and is the variant mapped to the
 * fmos_centeringcorr table.
 */
using QuariLor;
using System.ComponentModel;

namespace TMOS_DAL.MODEL
{
    [Description("归心改正，将哪个点改正到指定的点")]
    public class CenteringCorr : QuariLor.TraverseNet.Adjust.BaseCenteringCorr, IDentity
    {
        [Description("测站名")]
        public long StationId { get; set; }
        [FreeSql.DataAnnotations.Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        /// <summary>
        /// Both point ids default to -1 until they are chosen.
        /// </summary>
        [Description("从哪个点")]
        public long PointId { get; set; } = -1;

        [Description("改正到哪个点")]
        public long ToPointId { get; set; } = -1;

        /// <summary>
        /// Defaults to cycle 1.
        /// </summary>
        public int FromCyc { get; set; } = 1;

        public override QuariLor.TraverseNet.Adjust.BaseCenteringCorr Clone()
        {
            return (QuariLor.TraverseNet.Adjust.BaseCenteringCorr)this.MemberwiseClone();
        }
    }


    [FreeSql.DataAnnotations.Table(Name = "fmos_centeringcorr")]
    public class TMOSCenteringCorr : CenteringCorr
    {

        public TMOSCenteringCorr()
        {
        }

        public long TaskId { get; set; }

        /// <summary>
        /// Shallow copy that includes TaskId along with the inherited fields.
        /// </summary>
        public override QuariLor.TraverseNet.Adjust.BaseCenteringCorr Clone()
        {
            return (QuariLor.TraverseNet.Adjust.BaseCenteringCorr)this.MemberwiseClone();
        }
    }
}
