/*
 * Adds an instrument type to the station data inherited from TsStInfo.
 */
using QuariLor.TraverseNet.AdjustDataSimulator;
using TsControl.Model;

namespace TMOS_TsControl.BLL.Resection
{
   public class ResectionStation : TsStInfo
   {
      public InstrumentType InstrumentType { get; set; }
   }
}
