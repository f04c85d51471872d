/*
 * Starts a united single-station task by overriding GetManager to return a UniteSingleStMsManager
 * driven by a UniteSingleStDataHandler.
 */
using TMOS_BLL.MsBLL.HandleAfterMsOneCyc;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using TMOS_DAL;
using TMOS_BLL.Model;

namespace TMOS_BLL.MsBLL.Running
{
    /// <summary>
    /// 联合单测站任务开始器
    /// </summary>
    public class UniteSingleStTaskStarter : BaseSingleStFixTaskStarter
    {

        public UniteSingleStTaskStarter(TMOSProject project, TMOSTask task, ITsProvider tsProvieder, IResumeTaskProcesser resumeTaskProcesser, IOneCycHandleNoticefyListener oneCycHandleNoticefyListener, ITMOSSettingProvider TMOSSettingProvder) : base(project, task, tsProvieder, resumeTaskProcesser, oneCycHandleNoticefyListener,TMOSSettingProvder)
        {

        }

        protected override SingleInstFixManager GetManager(TMOSTS ts, StudyPoint Station)
        {
            // A new handler is made per call. Only the newest-cycle send-failure callback and the
            // message event are wired; unlike the fixed starter, no check-exclude or
            // calculation-failure callbacks are set.
            UniteSingleStDataHandler handler = new UniteSingleStDataHandler(Task, TMOSProject) { OnNewestCycSendFail = OneCycHandleNoticefyListener.ListenNewestCycSendFail };
            handler.OnImportanceMsgBroadCast += OneCycHandleNoticefyListener.ListenImportanceMsg;
            return new UniteSingleStMsManager(ts, Station, Task, TMOSProject, GetTMOSSetting(), handler);
        }
    }
}
