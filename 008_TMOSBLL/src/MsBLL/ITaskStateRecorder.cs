/*
 * Starts recording task state for the given single-station auto manager.
 */
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    public interface ITaskStateRecorder
    {
        void BeginRecorde(SingleStAutoManager singleStAutoManager);
    }
}
