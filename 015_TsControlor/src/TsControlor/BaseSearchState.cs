/*
 * Base for search states that holds the owning PrismSearchStateManager; DefaultProcess handles an
 * action the state does not handle by building a message from Description and the action's
 * description, passing it to the manager and returning a failed result.
 */
using System;
using System.Threading.Tasks;
using QuariLor;

namespace TsControlor
{
    public class BaseSearchState
    {
        protected readonly PrismSearchStateManager manager;
        public BaseSearchState(PrismSearchStateManager m)
        {
            this.manager = m;
        }
        public string Description { get; protected set; }
        /// <summary>
        /// One failed result per state, reused and given a new InnerException on each
        /// DefaultProcess call.
        /// </summary>
        protected CommonExecuteResult FailRes = new CommonExecuteResult() { IsSuccess = false };
        protected Task<CommonExecuteResult> DefaultProcess(PrismSearchAction action)
        {
            FailRes.InnerException = new Exception(FormatHelper.GetWord("State_not_handle_action_format", Description, SearchStateDecription.GetDescription(action)));
            manager.SetMsg(FailRes.ErrorMessage);
            return FailRes.ToResult();
        }
    }
}
