/*
 * Declares a bulk insert of WarmData records that reports success as a bool.
 */
using System.Collections.Generic;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    public interface IWarmData_BLL
    {

        bool AddRange(IEnumerable<WarmData> model);

    }
}
