/*
 * Starts a fixed single-station task by supplying, through GetManager, a SingleInstFixManager
 * whose after-cycle handler reports to the notice listener; the rest of the start comes from
 * BaseSingleStFixTaskStarter.
 */
using System.Threading.Tasks;
using QuariLor;
using TMOS_DAL.MODEL;
using TMOS_BLL;
using TMOS_DAL;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL;

namespace TMOS_BLL.MsBLL.Running
{
    /// <summary>
    /// 单测站固定任务开始器
    /// </summary>
    public class SingleStFixTaskStarter : BaseSingleStFixTaskStarter
    {

        /// <param name="project"></param>
        /// <param name="task"></param>
        /// <param name="tsProvieder"></param>
        /// <param name="resumeTaskProcesser"></param>
        /// <param name="oneCycHandleNoticefyListener"></param>
        /// <param name="TMOSTsProvider"></param>
        public SingleStFixTaskStarter(TMOSProject project, TMOSTask task, ITsProvider tsProvieder, IResumeTaskProcesser resumeTaskProcesser, IOneCycHandleNoticefyListener oneCycHandleNoticefyListener, ITMOSSettingProvider TMOSTsProvider) : base(project, task, tsProvieder, resumeTaskProcesser, oneCycHandleNoticefyListener, TMOSTsProvider)
        {

        }
        protected override SingleInstFixManager GetManager(TMOSTS ts, StudyPoint Station)
        {
            // Each call builds a new handler wired to all three callbacks and the message event,
            // so no handler is shared between managers.
            var handler = new AfterMsOneCycHandler(Task, TMOSProject) { OnCheckAndExcludeCp = OneCycHandleNoticefyListener.ListenCheckAndExcludeCp, OnCycCulFail = OneCycHandleNoticefyListener.ListenCycCulFail, OnNewestCycSendFail = OneCycHandleNoticefyListener.ListenNewestCycSendFail };
            handler.OnImportanceMsgBroadCast += OneCycHandleNoticefyListener.ListenImportanceMsg;
            // The manager receives the task, the project, the current settings from GetTMOSSetting
            // and this handler.
            return new SingleInstFixManager(ts, Station, Task, TMOSProject, GetTMOSSetting(), handler);
        }
    }
}
