/*
 * Wraps a TSComunicationManager as an ITS. The constructor subscribes to the manager's message
 * broadcast, connection listener registry and property changes, and Release removes those
 * subscriptions again. Instrument commands pass straight through to the manager. Timeouts come
 * either from the instrument's ReceiveTimeOut scaled by 1000 or from a fixed 10000. Connection
 * events and broadcast messages come back through handlers and are re-raised on the settable Func
 * callbacks, with this object as the sender.
 */
using System;
using System.Threading.Tasks;
using QuataLor.Async;
using QuariLor;
using QuariLor.TraverseNet.Model;
using TMOS_TsControl.Manager;
using TsControlor;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;
using AlveTix.GalrerenComunication.Tcp;

namespace TsControlor.BLL.DeformationMonitoring
{
    /// <summary>
    /// 全站仪基类
    /// </summary>
    public class BaseTS : ITS, ITsConnectStateListener
    {
        #region 成员

        /// <summary>
        /// Tm控制器
        /// </summary>
        public TSComunicationManager Ts { get; set; }


        /// <summary>
        /// Nothing in this class assigns it, so it stays true and SetReflectorAsync always passes
        /// true.
        /// </summary>
        public bool IsAutoSetATR { get; private set; } = true;

        #endregion 成员

        #region 方法

        /// <summary>
        /// These are plain properties, so each holds one subscriber and assigning one replaces the
        /// previous subscriber; Release sets the first three to null.
        /// </summary>
        public Func<ITS, string, Task> TsMsgBroadCastEvent { get; set; }
        public Func<ITS, Task> ReLinkEvent { get; set; }
        public Func<ITS, Task> LinkBreakEvent { get; set; }
        public Func<ITS, DisConnectArgs, Task> OnReBuildConnection { get; set; }

        /// <summary>
        /// Hooks into cSS immediately; Release must be called to detach, otherwise the manager's
        /// event handlers keep referencing this object.
        /// </summary>
        public BaseTS(TSComunicationManager cSS)
        {
            Ts = cSS;
            Ts.TsMsgBroadCastEvent += CSS_TsMsgBroadCastEvent;
            Ts.RegistConnectEventListener(this);
            Ts.PropertyChanged += Ts_PropertyChanged;
        }

        /// <summary>
        /// The event kind is ignored: any call awaits OnReBuildConnection if one is set, and
        /// otherwise completes without doing anything.
        /// </summary>
        public async Task OnConnectEvent(TsConnectEvent happen, DisConnectArgs args)
        {
            if (this.OnReBuildConnection is Func<ITS, DisConnectArgs, Task> call)
            {
                await call(this, args);
            }
        }


        /// <summary>
        /// Only LinkBreak and ReLink are forwarded; the other kinds do nothing. The callbacks'
        /// tasks are not awaited, so a completed task is returned at once.
        /// </summary>
        public Task OnConnectEvent(TsConnectEvent happen)
        {
            switch (happen)
            {
                case TsConnectEvent.LinkBreak:
                    this.LinkBreakEvent?.Invoke(this);
                    break;
                case TsConnectEvent.ReLink:
                    this.ReLinkEvent?.Invoke(this);
                    break;
            }
            return Task.CompletedTask;
        }

        private void Ts_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Drops isCmd and substitutes this wrapper for the manager as the sender.
        /// </summary>
        private void CSS_TsMsgBroadCastEvent(TSComunicationManager ts, string msg, bool isCmd)
        {
            this.TsMsgBroadCastEvent?.Invoke(this, msg);
        }

        /// <summary>
        /// 获取精密高(读取多次)
        /// </summary>
        public CommonExecuteResult GetRichSD(bool haveRef, bool isFirstRead)
        {
            return Ts.GetRichSD(haveRef, isFirstRead);
        }

        public CancelableOperation<TSExecuteResult<SDdata>> GetRichSDAsync(bool haveRef, bool isFirstRead)
        {
            // The timeout is ReceiveTimeOut times 1000; for example, 5 gives 5000.
            return Ts.GetRichSdAsync(haveRef, Ts.Instrument.ReceiveTimeOut * 1000);
        }

        public void MaskSignal()
        {
            Ts.MaskSignal();
        }

        public async Task Release(bool isTsShared)
        {
            // When the manager is shared, the instrument is left untouched and only this object's
            // subscriptions are removed.
            if (!isTsShared)
            {
                Ts.StopMeasureAndMotor();
                try
                {
                    // Short pause between the stop command and the turn command.
                    await Task.Delay(300);
                }
                catch (Exception)
                {
                }


                // The turn is started but not awaited; MaskSignal follows at once with a 10000 ms
                // timeout on the turn.
                Ts.TurnPositionAsync(0, 180, 10000).Start();
                Ts.MaskSignal();
            }

            Ts.TsMsgBroadCastEvent -= CSS_TsMsgBroadCastEvent;
            Ts.UnRegistConnectEventListener(this);
            Ts.PropertyChanged -= Ts_PropertyChanged;
            this.TsMsgBroadCastEvent = null;
            this.ReLinkEvent = null;
            this.LinkBreakEvent = null;

        }

        /// <summary>
        /// 设置棱镜
        /// </summary>
        /// <param name="Reflector"></param>
        /// <returns></returns>
        public CancelableOperation<TSExecuteResult<ExecuteResult>> SetReflectorAsync(ReflectorDefine Reflector)
        {
            return Ts.SetReflectorAsync(Reflector, this.IsAutoSetATR, Ts.Instrument.ReceiveTimeOut * 1000);
        }


        public void StopMeasureAndMotor()
        {
            Ts.StopMeasureAndMotor();
        }

        /// <summary>
        /// 读取当前角度
        /// </summary>
        public CancelableOperation<TSExecuteResult<AngleData>> GetAngleAsync()
        {
            // Uses a fixed 10000 timeout, unlike the commands based on ReceiveTimeOut.
            return Ts.GetAngleAsync(10000);
        }

        /// <summary>
        /// 转动位置
        /// </summary>
        public CancelableOperation<TSExecuteResult<ExecuteResult>> TurnPositionAsync(double har, double @var)
        {
            return Ts.TurnPositionAsync(har, @var, this.Ts.Instrument.ReceiveTimeOut * 1000);
        }

        public CancelableOperation<TSExecuteResult<ExecuteResult>> SetATRByUserAsync(bool onoff)
        {
            // Maps the flag onto ON_OFF_TYPE and uses a fixed 10000 timeout.
            return Ts.SetUserAtrStateAsync(onoff ? ON_OFF_TYPE.ON : ON_OFF_TYPE.OFF, 10000);
        }
        #endregion 方法
    }
}
