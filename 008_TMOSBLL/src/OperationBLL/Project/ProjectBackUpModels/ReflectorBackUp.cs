/*
 * Holds one reflector's prism settings in a backup, storing integer codes where the model uses
 * enums. A new instance defaults to constant 0.0, aperture 30 and an empty name.
 */
using TMOS_DAL.MODEL;
using TsControlor.CMD;

namespace TMOS_BLL.OperationBLL.Project.ProjectBackUpModels
{
    public class ReflectorBackUp
    {
        public long Id { get; set; }
        public double PrismConstant { get; set; } = 0.0;
        public int PrismAperture { get; set; } = 30;
        public int PrismType { get; set; }
        public int ReflectorType { get; set; }
        /// <summary>
        /// Casts PrismType and ReflectorType straight to their enums, so a code outside the defined
        /// members passes through unchecked.
        /// </summary>
        public TMOSReflectorDefine GetTMOSReflector()
        {
            return new TMOSReflectorDefine
            {
                ID = Id,
                PrismType = (BAP_PRISMTYPE)PrismType,
                Prism_Aperture = PrismAperture,
                Prism_Constant = PrismConstant,
                RefressType = (TsControlor.CMD.ReflectorType)ReflectorType,
                NAME = Name
            };
        }
        public string Name { get; set; } = "";
    }
}
