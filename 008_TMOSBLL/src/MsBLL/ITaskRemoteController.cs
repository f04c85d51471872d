/*
 * Remote control of a task from a platform. Before measuring it fetches a Ch value or an error
 * message; it uploads state messages and is bound to one SingleStStateManager. Start returns a
 * result. Dispose is declared directly rather than through IDisposable, so a using statement
 * cannot call it.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using QuariLor;
using TMOS_BLL.MsBLL;
using QuataLor.Async;
using TsControlor;
using TsControlor.CMD;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 用于动态设置测量时间的接口
    /// </summary>        
    [Description("用于动态设置测量时间的接口")]
    public interface ITaskRemoteController
    {
        /// <summary>
        /// 测量开始之前,动态获取测量时间等相关信息
        /// </summary>
        /// <returns></returns>
        Task<TSExecuteResult<(int Ch, string errMsg)>> GetMeasureInfoAsync();

        /// <summary>
        /// 实际向中控平台上传的数据格式
        /// </summary>
        string UsingPlatformName { get; }

        /// <summary>
        /// 上传当前状态
        /// </summary>
        void UpLoadState(UIMeasureMessage message, SingleStStateManager sender);

        SingleStStateManager SingleStStateManager { get; set; }

        Action<string> OnMsgBroadCast { get; set; }

        CommonExecuteResult Start();

        void Dispose();
    }
}
