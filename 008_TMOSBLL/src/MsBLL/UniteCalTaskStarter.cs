/*
 * Starts a unite calculation task. It wires a per-cycle handler's callbacks and important messages
 * to the injected listener, builds the calculation manager from the task, the project, the
 * resolved setting, the station-manager provider and that handler, then readies it and returns
 * either the manager or the readiness failure.
 */
using QuariLor;
using System.Threading.Tasks;
using TMOS_BLL.MsBLL;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
namespace TMOS_BLL.MsBLL
{
    public class UniteCalTaskStarter : BaseTaskStarter
    {
        protected IOneCycHandleNoticefyListener OneCycHandleNoticefyListener;
        readonly ICalTaskRelateProvider UniteSingleStMsManagerProvider;



        /// <summary>
        /// Null is passed as the base ts provider, so TsProvieder stays null in this starter.
        /// </summary>
        public UniteCalTaskStarter(TMOSProject project, TMOSTask task, ICalTaskRelateProvider uniteSingleStMsManagerProvider, IOneCycHandleNoticefyListener oneCycHandleNoticefyListener, ITMOSSettingProvider TMOSSettingProvider) : base(project, task, null, TMOSSettingProvider)
        {
            this.UniteSingleStMsManagerProvider = uniteSingleStMsManagerProvider;
            this.OneCycHandleNoticefyListener = oneCycHandleNoticefyListener;
        }
        public async override Task<CommonExecuteResult<IMsOperator>> InitialMsOperatorAsync()
        {
            // The handler reports check-and-exclude events, cycle calculation failures and
            // newest-cycle send failures straight to the matching listener methods.
            AfterMsOneCycHandler onecychandler = new AfterMsOneCycHandler(Task, TMOSProject)
            {
                OnCheckAndExcludeCp = OneCycHandleNoticefyListener.ListenCheckAndExcludeCp,
                OnCycCulFail = OneCycHandleNoticefyListener.ListenCycCulFail,
                OnNewestCycSendFail = OneCycHandleNoticefyListener.ListenNewestCycSendFail
            };
            onecychandler.OnImportanceMsgBroadCast += OneCycHandleNoticefyListener.ListenImportanceMsg;

            // GetTMOSSetting picks the setting by the task's setting name, then falls back to the
            // first non-default setting, then to a new one.
            UnitCalTaskManager manager = new UnitCalTaskManager(Task,
                TMOSProject,
                GetTMOSSetting(),
                UniteSingleStMsManagerProvider,
                 onecychandler);
            var readyRes = await manager.ReadyAsync();
            // A failed ReadyAsync yields its inner exception, and the manager is not returned.
            if (!readyRes.IsSuccess)
            {
                return new CommonExecuteResult<IMsOperator>(readyRes.InnerException);
            }
            return new CommonExecuteResult<IMsOperator>(manager);
        }
    }
}
