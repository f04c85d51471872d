/*
 * Runs an auto-leveling pedestal over Bluetooth. Connect starts a BaseSendReceiveController and a
 * CmdManager line channel with no filter. When the controller reports ready, GetVersion sends
 * "NF0003:get version" every second until a reply containing "NF0003:Version" sets IsReady and
 * raises ReadyForConnetInstrEvent. Set sends the level command and OnSetCallBack watches the
 * replies, ending in OnSetFail, in OnSetFinish, or in OnSetTimeOut from a 30-second one-shot
 * timer. The line handler is switched between OnGetVersion and OnSetCallBack at each stage, and
 * Connect must succeed before Set, which uses cmdManager directly.
 */
using InTheHand.Net.Sockets;
using QuariLor;
using System;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using TsControlor.Sensor;
using TsControlor.Model;
using System.Threading;
using AlveTix.GalrerenComunication;
using System.Threading.Tasks;

namespace TsControlor.Manager
{
        /// <summary>
        /// Adds nothing to BaseInstrument; it is passed through to BaseSendReceiveController.
        /// </summary>
        public class PedestalConfig : BaseInstrument
        {
            public PedestalConfig()
            {
          
            }
        }

        /// <summary>
        /// 南方基座操作管理器
        /// </summary>
        public class SouthPedestal
        {
            /// <summary>
            /// 指令处理类
            /// </summary>
            public class CmdManager : BaseLineCmdSendReceiver
            {
                /// <summary>
                /// Uses the base line handling unchanged, bound to the given communicator.
                /// </summary>
                public CmdManager(ICommunicator dataCommunitationer) : base(dataCommunitationer)
                {

                }
     
            }

            CmdManager cmdManager { get; set; }
            public TSComunicationManager TS { get; set; }
            private PedestalConfig PedestalConfig { get; set; }

            private BluetoothDeviceInfo BluetoothDeviceInfo { get; set; }

            private BaseSendReceiveController baseSendReceiveController;
            public bool IsReady { get; private set; } = false;
            /// <summary>
            /// One-shot 30-second leveling timeout; with AutoReset false, each Set arms it once.
            /// </summary>
            private System.Timers.Timer Timmer = new System.Timers.Timer(30000) { AutoReset = false };

            public SouthPedestal(PedestalConfig pedestalConfig, BluetoothDeviceInfo bluetoothDeviceInfo)
            {
                PedestalConfig = pedestalConfig;
                BluetoothDeviceInfo = bluetoothDeviceInfo;
                Timmer.Elapsed += Timmer_Elapsed;
            }

            private void Timmer_Elapsed(object sender, ElapsedEventArgs e)
            {
                if (haveDisposed)
                    return;
                OnSetTimeOut?.Invoke(this);
            }

            #region 信息输出
            /// <summary>
            /// 信息输出
            /// </summary>
            public Action<string> MsgBroadCastEvent { get; set; }
            #endregion
            #region 通电就绪后回调
            /// <summary>
            /// 指令管理初始化完成，指令可用后出发
            /// </summary>
            public Action ReadyForConnetInstrEvent { get; set; }
            #endregion
            #region 断开仪器连接关闭 管理器
            /// <summary>
            /// 断开仪器连接关闭 管理器
            /// </summary>
            public void Disconnect()
            {
                // cmdManager is closed only when a controller exists. The timer is disposed and
                // set to null, and haveDisposed stops version polling and timeout reports.
                if (baseSendReceiveController != null)
                {
                    baseSendReceiveController.Stop();
                    cmdManager?.Close();
                }
                if (Timmer != null)
                {
                    Timmer.Stop();
                    Timmer.Dispose();
                    Timmer = null;
                }
                haveDisposed = true;
            }
            #endregion
            #region 开始通讯
            /// <summary>
            /// 建立通讯连接
            /// </summary>
            /// <returns></returns>
            public CommonExecuteResult Connect()
            {
            // A second call while connected returns Success without reconnecting.
            if (null != baseSendReceiveController)
                {
                    return CommonExecuteResult.Success;
                }

                baseSendReceiveController = new BaseSendReceiveController(PedestalConfig, BluetoothDeviceInfo);
                baseSendReceiveController.ReadyForConnetInstrEvent += (s) =>
                {
                    GetVersion(); return Task.CompletedTask;
                };
                baseSendReceiveController.MsgBroadCast = (m, s, b) => { MsgBroadCastEvent?.Invoke(m); };

                var re = baseSendReceiveController.Start();
                if (!re.IsSuccess)
                {
                    // Cleared on failure so a later Connect builds a new controller.
                    baseSendReceiveController = null;
                    return re;
                }
                cmdManager = new CmdManager(baseSendReceiveController);
                // With no filter, every line reaches the callbacks and replies are logged with
                // IsTsCmd false. The log callback below therefore broadcasts sent commands but not
                // replies, and only when BroadCastCmd is set.
                cmdManager.CmdFilter = null;
                cmdManager.SetCmdLogReceiveCallBack((cmd) =>
                {
                    if (BroadCastCmd && cmd.IsTsCmd)
                    {
                        MsgBroadCastEvent?.Invoke(cmd.Log);
                    }
                });
                cmdManager.SetCmdStringReceiveCallBack(OnGetVersion);
                return re;
         
            }
            #endregion


            public Action<SouthPedestal> OnSetFinish { get { return onSetFinish; } set { onSetFinish = value; } }
            public Action<SouthPedestal> OnSetFail { get; set; }
            public Action<SouthPedestal> OnSetTimeOut { get; set; }

            private Action<SouthPedestal> onSetFinish;
            private bool isReceiceAdjustingLevel1Undone = false;


        /// <summary>
        /// 开始自动安平
        /// </summary>
        /// <returns></returns>
        [Description("开始自动安平")]
            public CommonExecuteResult Set()
            {
                // Reset so that "step2 finish" counts only after this run has seen "(1 undone)".
                isReceiceAdjustingLevel1Undone = false;

                Timmer.Start();

                cmdManager.SetCmdStringReceiveCallBack(OnSetCallBack);
                var re = cmdManager.WriteLine("NF0003:adjust level");
                // A failed send marks the pedestal not ready, clears both version flags and starts
                // version polling again; the failed result is still returned.
                if (!re.IsSuccess)
                {
                    IsReady = false;
                    Timmer.Stop();
                    isGettingVersion = false;
                    isGetVersion = false;
                    GetVersion();
                }
                return re;
            }

            /// <summary>
            /// With the callbacks cleared, a later reply or timer tick reaches no caller.
            /// </summary>
            public void StopSet()
            {
                if (Timmer != null)
                {
                    Timmer.Stop();
                }
                OnSetFinish = null;
                OnSetFail = null;
                OnSetTimeOut = null;
            }

            private void OnSetCallBack(string cmdStr)
            {
                if (cmdStr.Contains("Motors Disabled"))//没 完成
                {
                    Timmer.Stop();
                    OnSetFail?.Invoke(this);
                    return;
                }
                if (cmdStr.Contains("adjusting level.(1 undone)"))//没 完成
                {
                    isReceiceAdjustingLevel1Undone = true;
                    return;
                }

                // Finishing needs the earlier "(1 undone)" line. Lines go back to OnGetVersion and
                // the timer stops before OnSetFinish runs.
                if (cmdStr.Contains("step2 finish") && isReceiceAdjustingLevel1Undone)
                {
                    cmdManager.SetCmdStringReceiveCallBack(OnGetVersion);
                    Timmer.Stop();

                    MsgBroadCastEvent?.Invoke(FormatHelper.GetWord("Automatic_leveling_and_seat_adjustment_completed"));
                    OnSetFinish?.Invoke(this);
                    // Checked after the call, so the message also appears when the handler itself
                    // cleared OnSetFinish, e.g. through StopSet.
                    if (OnSetFinish == null)
                    {
                        MsgBroadCastEvent?.Invoke(FormatHelper.GetWord("No_leveling_action_set"));
                    }
                }
            }

            private void OnGetVersion(string cmdStr)
            {
                // The version reply marks the pedestal ready, hands later lines to OnSetCallBack,
                // and sets isGetVersion, which ends the polling task.
                if (cmdStr.Contains("NF0003:Version"))
                {
                    IsReady = true;
                    cmdManager.SetCmdStringReceiveCallBack(OnSetCallBack);
                    isGetVersion = true;
                    ReadyForConnetInstrEvent?.Invoke();
                }
            }

            public bool BroadCastCmd { get; set; }
        #region 获取版本
        private bool isGettingVersion = false;
        private bool isGetVersion = false;
        private bool haveDisposed = false;
        /// <summary>
        /// isGettingVersion keeps one poll running at a time. One request goes out at once. A
        /// background task then repeats it every second until a version arrives, the pedestal is
        /// disposed or a write fails, and finally clears isGettingVersion.
        /// </summary>
        private void GetVersion()
            {
                if (cmdManager == null || haveDisposed||isGettingVersion)
                    return;
                isGettingVersion = true;
                cmdManager.SetCmdStringReceiveCallBack(OnGetVersion);

                cmdManager.WriteLine("NF0003:get version");
   
                  Task.Run(() =>
                    {
                        // Captures cmdManager once, so the loop keeps using the manager it started
                        // with.
                        var tmp = cmdManager;
                        while (!isGetVersion && !haveDisposed && tmp!=null)
                        {
                            var resd = tmp.WriteLine("NF0003:get version");
                            if (!resd.IsSuccess)
                            {
                                break;
                            }
                            Thread.Sleep(1000);
                        }
                        isGettingVersion = false;
                    });
            }
        #endregion

    }
}
