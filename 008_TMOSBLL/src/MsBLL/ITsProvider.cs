/*
 * Declares async lookup of a TMOSTS for a station, project and task, plus a check of whether a
 * TMOSTS is already in use.
 */
using QuariLor;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using QuataLor.Async;

namespace TMOS_BLL.MsBLL
{
    public interface ITsProvider
    {

        Task<CommonExecuteResult<TMOSTS>> GetTs(StudyPoint Station, TMOSProject project, TMOSTask TMOSTask);

        bool IsTsUsing(TMOSTS CSS);
    }
}
