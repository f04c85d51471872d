/*
 * Extends CulCyc with how many points computed it, a dNEToSp value and the control points it was
 * computed from.
 */
using System.ComponentModel;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    public class CpCulCyc : CulCyc
    {
        [Description("被多少个点所计算")]
        public int EquationsCount { get; set; }
        public double dNEToSp { get; set; }
        [Description("被哪几个点作为控制点计算出来的")]
        public string CulByCps { get; set; }

        /// <summary>
        /// Hides rather than overrides the base Clone, so a call through a CulCyc reference runs
        /// the base method.
        /// </summary>
        public new CpCulCyc Clone()
        {
            return (CpCulCyc)MemberwiseClone();
        }
    }
}
