/*
 * BaseSearchState is a base for prism-search states that holds the manager and a Description;
 * DefaultProcess reports, through the manager and a failed result, that the state cannot handle an
 * action.
 */
using QuariLor;

namespace TsControlor
{
    public static class ConstString
    {
    }

    public class BaseSearchState
    {
        protected readonly PrismSearchStateManager manager;
        /// <summary>
        /// One instance per state object; every DefaultProcess call overwrites its InnerException.
        /// </summary>
        protected QuariLor.CommonExecuteResult FailRes = new QuariLor.CommonExecuteResult() { IsSuccess = false };
        public BaseSearchState(PrismSearchStateManager m)
        {
            manager = m;
        }
        public string Description { get; protected set; }
        protected System.Threading.Tasks.Task<QuariLor.CommonExecuteResult> DefaultProcess(PrismSearchAction action)
        {
            // The message is built from a resource format with this state's Description and the
            // action's description text, then posted to the manager before the failed task is
            // returned.
            FailRes.InnerException = new System.Exception(QuariLor.FormatHelper.GetWord("State_not_handle_action_format", Description, SearchStateDecription.GetDescription(action)));
            manager.SetMsg(FailRes.ErrorMessage);
            return FailRes.ToResult();
        }
    }
}
