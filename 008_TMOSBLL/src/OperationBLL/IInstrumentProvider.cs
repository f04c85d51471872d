/*
 * Declares listing the Instrument entries for a given TMOSProject.
 */
using System.Collections.Generic;
using TsControlor.BLL;
using TMOS_DAL.MODEL;
using TsControlor.Manager;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    ///  仪器提供者
    /// </summary>
    public interface IInstrumentProvider 
    {
        List<Instrument> ProvideInstruments(TMOSProject project);

    }
}
