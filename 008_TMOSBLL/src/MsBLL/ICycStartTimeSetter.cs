/*
 * Finds the cycle start time from the running parameters and returns whether one was found.
 */
using QuariLor;
using TMOS_BLL.MsBLL;
using TMOS_BLL.OperationBLL;

namespace TMOS_BLL.MsBLL
{
    public interface ICycStartTimeSetter
    {
        bool FindStartTime(RuningParameter runingParameter);
    }
}
