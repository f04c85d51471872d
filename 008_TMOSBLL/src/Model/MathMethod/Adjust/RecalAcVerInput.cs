/*
 * Carries the inputs for recalculating accumulated variation: the base and current cycle numbers,
 * adjusted data for the current, last and base cycles, inherited accumulated variation records,
 * and each point's base-cycle information.
 */
using System.Collections.Generic;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    public class RecalAcVerInput
    {
        public int BaseCyc { get; set; }
        public int CurrentCyc { get; set; }

        public List<Cyc> CurrentCycAdjustedData { get; set; } = new List<Cyc>(2000);

        public List<Cyc> LastCycAdjustedData { get; set; } = new List<Cyc>(2000);

        public List<Cyc> BaseCycAdjustedData { get; set; } = new List<Cyc>(2000);

        public List<Cyc> InheritedAcVariation { get; set; } = new List<Cyc>(3000);

        public List<IPointBaseCycInfo> PointBaseCycInfos { get; set; } = new List<IPointBaseCycInfo>(3000);
    }
}
