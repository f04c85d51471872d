/*
 * A prism search state entered when communication drops mid-search, waiting for the state manager
 * to push an action. Handle maps the user pause, relink and finish actions to transitions, and
 * rejects every other action without changing state. Each transition calls SetStateByState with
 * this state as the expected current one, so its message and follow-up call run only if that
 * switch succeeds.
 */
using System.Threading.Tasks;
using QuariLor;
using TsControlor.Manager;

namespace TsControlor
{
    /*
     搜索过程中 因为通讯断开而停止的状态。会等待通讯恢复然后再次搜索。
     * */
    public class PauseOnSearchingByTsBreakState : BaseSearchState, IPrismSearchState
    {

        public PauseOnSearchingByTsBreakState(PrismSearchStateManager m) : base(m)
        {
            Description = FormatHelper.GetWord("During_waiting_for_communication_to_be_restored");

        }

        /// <summary>
        ///  通讯断开暂停状态处理
        /// </summary>
        /// <param name="action">外界推动状态机前进的动作参数</param>
        /// <returns></returns>
        public async Task<CommonExecuteResult> Handle(PrismSearchAction action)
        {
            switch (action)
            {
                case PrismSearchAction.UserPause:
                    if (manager.SetStateByState(this, manager.PAUSE_BY_USER_STATE))
                        manager.SetMsg(FormatHelper.GetWord("PauseByUserFormat", this.Description));
                    break;
                case PrismSearchAction.TsReLink:
                    // The switch comes before Goon, so the resumed search runs with the manager
                    // already in the search state.
                    if (manager.SetStateByState(this, manager.SEARCHSTATE))
                    {
                        manager.SetMsg(FormatHelper.GetWord("Communication_restored_continue_searching_format", Description));
                        await manager.PrismSearchManager.Goon();//执行回到查找状态前的动作
                    }
                    break;
                case PrismSearchAction.Finished:
                    if (manager.SetStateByState(this, manager.FINISH_MS_STATE))
                    {
                        manager.SetMsg(FormatHelper.GetWord("MeasureEndFormat", this.Description));
                        // Close runs only after the finish state is set, ending the search from
                        // this paused state.
                        await manager.PrismSearchManager.Close();
                    }
                    break;
                default:
                    //说明推动的动作 当前状态不能处理
                    FailRes.InnerException = new System.Exception(
                        FormatHelper.GetWord("StateUnHandleActionFormat", this.Description,
                                    SearchStateDecription.GetDescription(action)));
                    // The shared FailRes gets a new InnerException naming this state and the
                    // rejected action, and that message is reported before returning.
                    manager.SetMsg(FailRes.ErrorMessage);
                    return FailRes;
            }
            return CommonExecuteResult.Success;
        }
    }

}
