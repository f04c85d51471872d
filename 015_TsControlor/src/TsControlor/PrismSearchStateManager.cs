/*
 * Wraps a PrismSearchManager in a small state machine that decides how each event is handled. The
 * manager's hooks for stalls, relinks, link breaks and completion call Handle with a matching
 * PrismSearchAction, and its messages go to the logger. Handle passes each action to the current
 * state object. That object uses SetStateByState to move to another state, then calls the
 * manager's Goon, Pause or Close. Start must run first, because it sets the searching state before
 * the search begins.
 */
using QuariLor;
using System;
using System.Threading.Tasks;
using TsControlor.BLL.DeformationMonitoring;

namespace TsControlor
{
    public class PrismSearchStateManager
    {
        private bool isClosed = false;
        public readonly PrismSearchManager PrismSearchManager;
        public readonly IMsLogger MsLogger;
        public PrismSearchStateManager(PrismSearchManager prismSearchManager, IMsLogger msLogger)
        {
            PrismSearchManager = prismSearchManager;
            MsLogger = msLogger;
            // The three shared state objects are created before the hooks are assigned, so a hook
            // that fires later always finds them.
            FINISH_MS_STATE = new FinishSearchState(this);
            SEARCHSTATE = new SearchingState(this);
            this.PAUSE_BY_USER_STATE = new PauseByUserState(this);
            prismSearchManager.OnLongTimeNoAction = HandleLongTimeNoAction;
            prismSearchManager.OnReTsReLink = HandleOnReTsReLink;
            prismSearchManager.OnReTsLinkBreak = HandleOnTsLinkBreak;
            prismSearchManager.OnFinishTotalSearch = HandleFinishTotalSearch;
            prismSearchManager.OnMsgBroadCast += PrismSearchManager_OnMsgBroadCast;
        }

        private void PrismSearchManager_OnMsgBroadCast(PrismSearchManager manager, string msg)
        {
            MsLogger.WriteLogger(msg, LogType.MeasureMsg);
        }

        private void HandleFinishTotalSearch(PrismSearchManager manager)
        {
            // These hooks are plain synchronous Actions, so each handler blocks with Wait until
            // the state has handled the action.
            Handle(PrismSearchAction.Finished).Wait();
        }

        private void HandleLongTimeNoAction(PrismSearchManager manager)
        {
            Handle(PrismSearchAction.LongTimeNoAction).Wait();
        }

        private void HandleOnReTsReLink(PrismSearchManager manager)
        {
            Handle(PrismSearchAction.TsReLink).Wait();
        }

        private void HandleOnTsLinkBreak(PrismSearchManager manager)
        {
            Handle(PrismSearchAction.TsBreak).Wait();
        }

        internal readonly IPrismSearchState FINISH_MS_STATE;
        internal readonly IPrismSearchState SEARCHSTATE;
        internal readonly IPrismSearchState PAUSE_BY_USER_STATE;

        /// <summary>
        /// Null until Start runs; while it is null, Handle returns a failure result.
        /// </summary>
        public IPrismSearchState CurrentState
        {
            set;
            get;
        }
        /// <summary>
        /// 开始整个监测流程
        /// </summary>
        public async Task Start()
        {
            // The state is set before StartSearch, so events raised during the search are handled
            // by the searching state.
            this.CurrentState = SEARCHSTATE;
            await this.PrismSearchManager.StartSearch();
        }
        public async Task PauseByUser()
        {
            await this.Handle(PrismSearchAction.UserPause);
        }
        public async Task GoonByUser()
        {
            await this.Handle(PrismSearchAction.UserGoon);
        }
        /// <summary>
        /// 用户是否已经关闭
        /// </summary>
        public bool IsClosed
        {
            get { return isClosed; }
            private set { isClosed = value; }
        }
        /// <summary>
        /// 关闭监测任务，关闭后不能再次启动。重启只能重建状态管理对象
        /// </summary>
        /// <returns></returns>
        public async Task Close()
        {
            // The Finished action moves a searching or user-paused state to the finished state and
            // closes the manager. The hooks are then detached, and later calls return at once.
            if (isClosed)
            {
                return;
            }
            isClosed = true;
            await this.Handle(PrismSearchAction.Finished);
            this.PrismSearchManager.OnLongTimeNoAction = null;
            this.PrismSearchManager.OnReTsReLink = null;
            this.PrismSearchManager.OnReTsLinkBreak = null;
            this.PrismSearchManager.OnFinishTotalSearch = null;

        }
        internal void SetMsg(string msg)
        {
            // The timestamp is appended directly after the message text, with no separator.
            this.MsLogger.WriteLogger(msg + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), LogType.MeasureMsg);
        }
        public async Task<CommonExecuteResult> Handle(PrismSearchAction action)
        {

            if (CurrentState != null)
            {
                return await CurrentState.Handle(action);
            }
            else
            {
                // Before Start there is no state, so the action gets a failure result instead of
                // an exception.
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("Measurement_status_uncertain")));
            }
        }
        public bool SetStateByState(IPrismSearchState fromState, IPrismSearchState toState)
        {
            // The classes of the states are compared, not the instances, so a newly created state
            // object, such as the link-break pause state, still matches a current state of the
            // same class. On a mismatch, the current state's description is logged, nothing
            // changes, and the caller skips its action.
            if (this.CurrentState.GetType() != fromState.GetType())
            {
                SetMsg(FormatHelper.GetWord("State5F53524D", this.CurrentState.Description));
                return false;
            }
            this.CurrentState = toState;
            return true;
        }
    }
    public class FinishSearchState : BaseSearchState, IPrismSearchState
    {
        public FinishSearchState(PrismSearchStateManager m) : base(m)
        {
            this.Description = FormatHelper.GetWord("CompletedSearch");
        }
        public async Task<CommonExecuteResult> Handle(PrismSearchAction action)
        {
            // In the finished state, every action goes to the default processing.
            return await base.DefaultProcess(action);
        }
    }
    public class PauseByUserState : BaseSearchState, IPrismSearchState
    {
        public PauseByUserState(PrismSearchStateManager m) : base(m)
        {
            this.Description = FormatHelper.GetWord("During_the_user_pause_period");
        }
        public async Task<CommonExecuteResult> Handle(PrismSearchAction action)
        {
            // While paused by the user, only resuming and finishing are handled here; link events
            // and stalls fall through to the default processing.
            switch (action)
            {
                case PrismSearchAction.UserGoon:
                    if (manager.SetStateByState(this, manager.SEARCHSTATE))
                    {
                        manager.SetMsg(FormatHelper.GetWord("ContinueSearchFormat", this.Description));
                        await this.manager.PrismSearchManager.Goon();
                    }
                    return CommonExecuteResult.Success;
                case PrismSearchAction.Finished:
                    if (manager.SetStateByState(this, manager.FINISH_MS_STATE))
                    {
                        manager.SetMsg(FormatHelper.GetWord("MeasureEndFormat", this.Description));
                        await this.manager.PrismSearchManager.Close();
                    }
                    return CommonExecuteResult.Success;
                default:
                    return await base.DefaultProcess(action);
            }
        }
    }
    /// <summary>
    /// 目标搜索中
    /// </summary>
    public class SearchingState : BaseSearchState, IPrismSearchState
    {
        public SearchingState(PrismSearchStateManager m) : base(m)
        {
            this.Description = FormatHelper.GetWord("During_searching");
        }
        public async Task<CommonExecuteResult> Handle(PrismSearchAction action)
        {
            switch (action)
            {
                case PrismSearchAction.TsBreak:
                    // A link break creates a new pause state object each time instead of using a
                    // shared one, and then stops the instrument.
                    if (manager.SetStateByState(this, new PauseOnSearchingByTsBreakState(this.manager)))
                    {
                        manager.SetMsg(FormatHelper.GetWord("Communication_interruption_pause_search_format", this.Description));
                        this.manager.PrismSearchManager.Pause();
                    }
                    return CommonExecuteResult.Success;
                case PrismSearchAction.Finished:
                    if (manager.SetStateByState(this, manager.FINISH_MS_STATE))
                    {
                        manager.SetMsg(FormatHelper.GetWord("MeasureEndFormat", this.Description));
                        await this.manager.PrismSearchManager.Close();
                    }
                    return CommonExecuteResult.Success;
                case PrismSearchAction.UserPause:
                    if (manager.SetStateByState(this, manager.PAUSE_BY_USER_STATE))
                    {
                        manager.SetMsg(FormatHelper.GetWord("PauseByUserFormat", this.Description));
                        this.manager.PrismSearchManager.Pause();
                    }
                    return CommonExecuteResult.Success;
                // A stall keeps the searching state and restarts the current step through Goon.
                case PrismSearchAction.LongTimeNoAction:
                    manager.SetMsg(FormatHelper.GetWord("Not_Received_any_instrument_feedback_for_a_while_format", this.Description));
                    await this.manager.PrismSearchManager.Goon();
                    return CommonExecuteResult.Success;
                // Search and UserGoon both simply resume the current step through Goon.
                case PrismSearchAction.Search:
                case PrismSearchAction.UserGoon:
                    await this.manager.PrismSearchManager.Goon();
                    return CommonExecuteResult.Success;
                default:
                    return await base.DefaultProcess(action);
            }
        }
    }
}
