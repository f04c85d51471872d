/*
 * External communication module that also listens to Ts connection state and filters commands
 * through its two base interfaces. It broadcasts messages with an importance flag and sends
 * heartbeat content as a cancelable operation. Heartbeat-test completion and heartbeat timeouts
 * are reported through async callbacks.
 */
using QuariLor;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using QuataLor.Async;
using Unit = QuataLor.Async.Unit;
using TsControlor;
using TsControlor.BLL.DeformationMonitoring;
using TMOS_TsControl.Manager;
using AlveTix.GalrerenComunication.Tcp;
using QuariLor.TraverseNet.Model;

namespace TMOS_BLL.Model
{
    /// <summary>
    /// 外部通信模块
    /// </summary>
    public interface ICommunicationModule : ITsConnectStateListener, TsControlor.Manager.ICmdFilter

    {
        string Name { get; }

        string Alias { get; }


        /// <summary>
        /// 注入广播消息事件
        /// </summary>
        Action<string, bool/*很重要？*/> MsgBroadCast { set; get; }

        /// <summary>
        /// Takes a cancellation token and returns a CancelableOperation whose TSExecuteResult
        /// carries Unit, meaning it has no payload value.
        /// </summary>
        CancelableOperation<TSExecuteResult<Unit>> SendHeartBeatConent(CancellationToken token);

        /// <summary>
        /// The handler is passed the module itself, so one handler can serve several modules.
        /// </summary>
        Func<ICommunicationModule, bool, Task> OnFinishTestHeartBreak { get; set; }

        /// <summary>
        /// 这个是心跳失败后，触发的动作
        /// </summary>
        [Description("心跳包发送响应超时动作")]
        Func<ICommunicationModule, DisConnectArgs, Task> HeartBeatNoResponeCallBack { get; set; }

    }
}
