/*
 * View contract in which every setter for project, task and cycle bounds is asynchronous, and
 * Refresh reports success as a bool.
 */
using System.Threading.Tasks;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    /// <summary>
    /// 可刷新的视图
    /// </summary>
    public interface IRefresh
    {
        Task<bool> Refresh();

        Task SetSelectProj(TMOSProject value);

        Task SetTask(TMOSTask task);

        Task SetSelectMaxCyc(int value);

        Task SetSelectMinCyc(int value);

        Task SetTheMaxCYC(int value);
    }
}
