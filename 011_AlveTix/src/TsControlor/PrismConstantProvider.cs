/*
 * Contract for a prism-search state that handles a PrismSearchAction asynchronously and exposes a
 * description. The actions, implicitly valued 0 to 6, are: search, instrument link lost, link
 * restored, a period without action, user pause, user resume and search finished. Each action
 * carries a Chinese Description attribute.
 */
using System.Threading.Tasks;
using TsControlor.Model;

namespace TsControlor
{
    public interface IPrismSearchState
    {
        Task<QuariLor.CommonExecuteResult> Handle(PrismSearchAction action);
        string Description { get; }
    }

    public enum PrismSearchAction
    {
        [System.ComponentModel.Description("搜索")]
        Search,
        [System.ComponentModel.Description("全站仪连接断开")]
        TsBreak,
        [System.ComponentModel.Description("全站仪连接恢复")]
        TsReLink,
        [System.ComponentModel.Description("一段时间没有动作")]
        LongTimeNoAction,
        [System.ComponentModel.Description("客户主动暂停")]
        UserPause,
        [System.ComponentModel.Description("客户继续搜索")]
        UserGoon,
        [System.ComponentModel.Description("完成搜索")]
        Finished,
    }
}
