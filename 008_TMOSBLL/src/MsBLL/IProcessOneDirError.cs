/*
 * Decides asynchronously how to handle a one-direction error, given its overflow count, reason and
 * result.
 */
using System.Threading.Tasks;
using TsControlor.CMD;
using TsControlor.Model;

namespace TMOS_BLL.MsBLL
{
    public interface IProcessOneDirError
    {
        Task<bool> ProcessOneDirError(int OneDirOverFlowTimes, ErrorReason reson, ExecuteResult SR);
    }
}
