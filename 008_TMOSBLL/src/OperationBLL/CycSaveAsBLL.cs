/*
 * Offers the cycle-level save-as choices by adding eleven report exporters to the inherited
 * AllSaveAs list when it is built, in the order shown.
 */
using System.Net.Http;
using TMOS_BLL.ExcelReport;
using TMOS_BLL.OperationBLL.SaveAs;

namespace TMOS_BLL.OperationBLL
{
    public class CycSaveAsBLL : BaseSaveAsBLL
    {
        /// <summary>
        /// The point provider goes to the base class.
        /// </summary>
        public CycSaveAsBLL(IStudyPointProvider spProvider) : base(spProvider)
        {

            AllSaveAs.Add(new DayReport());
            AllSaveAs.Add(new FoundationDitch_CycReport());
            AllSaveAs.Add(new InitialValueOutput());
            AllSaveAs.Add(new MulPMulCyc());
            AllSaveAs.Add(new MulPMulCycII());
            AllSaveAs.Add(new MulPSglCyc());
            AllSaveAs.Add(new MulPSglCycII());
            AllSaveAs.Add(new SglPMulCycTest());
            AllSaveAs.Add(new AdjExcel());
            AllSaveAs.Add(new ApproAdjExcel());
            AllSaveAs.Add(new ElevationReport());
        }
    }
}
