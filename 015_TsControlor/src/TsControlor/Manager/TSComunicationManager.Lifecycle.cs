/*
 * Connects to the instrument, shuts the manager down and runs a one-shot reply timeout.
 * connectInstrument sets a ready handler, calls Start, and awaits a completion source that the
 * handler or a failed Start completes. Stop tears things down once in a fixed order, and the
 * haveDisposed flag it sets makes the timer paths skip their work afterwards. StartTimming arms
 * the timer with a wrapped callback, and Timmer_Elapsed fires it. StopTimming and MaskSignal
 * disarm the timer and clear the callbacks.
 */
using QuariLor;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using TcpSocket;
using TcpSocket.Server;
using QuataLor.Async;
using TsControlor.CMD;
using TsControlor.Model;
using QuataLor;
using AlveTix.GalrerenComunication;
using AlveTix.GalrerenComunication.Tcp;

namespace TsControlor.Manager {
	public abstract partial class TSComunicationManager : INotifyPropertyChanged
	{

		/// <summary> 只读 当前是否在执行操作</summary>
		public bool IsOperating {
			get {
				// True only when the current operation is a CancelableOperation that has not been
				// disposed. A null value or any other type gives false.
				if(currentOperating == null)
					return false;
				var it = currentOperating as QuataLor.Async.CancelableOperation;
				if(it != null) {
					return !it.IsDispose;
				}
				return false;
			}
		}
		/// <summary>连接仪器</summary>
		private async Task<TSExecuteResult<QuataLor.Async.Unit>> connectInstrument(InnerToken token) {
			TaskCompletionSource<TSExecuteResult<QuataLor.Async.Unit>> tcs = null;
			Completation compie = null;
			// Whatever RegistComplete returns is disposed once the awaited result arrives or the
			// await throws.
			using(token.RegistComplete(out tcs, out compie)) {
				// The handler runs when the link is ready and completes the task with the outcome.
				this.ReadyForConnetInstrEvent = async t => {
					bool isOK = true;
					if(!await t.OpenAsync()) {
						isOK = false;
						// A failed open also starts a reconnect (argument false) when this manager
						// implements ICanReConnectTp. The task is still completed as failed below.
						if(this is ICanReConnectTp) { 
							((ICanReConnectTp)this).StartConnect(false);
						}
					}
					else {
						if(t.SendReceiveController is ISendReceiveController st) {
							// In TcpServer mode the remote endpoint is shown, and the controller
							// must be an INotConntectedServerClient. Otherwise the serial port
							// name and a baud-rate description are shown, separated by two spaces.
							if(t.Instrument.Connect_METHOD == ConnectMethod.TcpServer) {
								IPEndPoint ep;
								if(st is INotConntectedServerClient sr) {
									ep = sr.RemoteEP;
								}else {
									throw new NotSupportedException(t.GetType().ToString());
								}
								
								InterfaceInfo = string.Format("{0}:{1}", FormatHelper.GetWord("Remote") , ep.ToString() );
							}
							else {
								InterfaceInfo = Instrument.COM + "  " + SerialPortLib.SerialPortHelper._BaunRateDis(Instrument.BaudRate);
							}
						}
					}
					// A weather provider that fails to start counts as a failed connection, just like
					// a link that did not open.
					if(!isOK 
						|| (RainFallProvider != null && !(await RainFallProvider.Start()).IsSuccess)
						|| (TempPresureProvider != null && !(await TempPresureProvider.Start()).IsSuccess)
						) {
						// The || chain short-circuits. When isOK is false, no provider is started.
						// When the rain provider fails to start, the temperature-pressure provider
						// is never started.
						CancelableOperationExtend.CommonSafeComplete(tcs, new TSExecuteResult<QuataLor.Async.Unit>(new Exception(FormatHelper.GetWord("ConnectFailed"))), compie);
					}
					else {
						CancelableOperationExtend.CommonSafeComplete(tcs, new TSExecuteResult<QuataLor.Async.Unit>(QuariLor.CommonExecuteResult.Success), compie);
					}
				};
				// If Start fails, the task is completed at once with that result. Otherwise the
				// await waits for the ready handler.
				var startRes = Start();
				if(!startRes.IsSuccess) CancelableOperationExtend.CommonSafeComplete(tcs, new TSExecuteResult<QuataLor.Async.Unit>(startRes), compie);
				return await tcs.Task;
			}
		}
		private void setCurrentOperating(CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> it) => CurrentOperating = it;
		/// <summary>
		/// These static results are built once, at type initialization, so their messages come from
		/// the word lookup made at that time.
		/// </summary>
		protected static QuariLor.CommonExecuteResult HaveDisposedRes = new QuariLor.CommonExecuteResult().SetInnerExecption(FormatHelper.GetWord("Port_closed"));
		private static QuariLor.CommonExecuteResult TsBusyExecuteResult = new QuariLor.CommonExecuteResult( new Exception(FormatHelper.GetWord("The_instrument_is_busy_please_perform_a_stop_operation_or_try_again_later")));
        private static QuariLor.CommonExecuteResult TSExecutionTimeoutResult = new QuariLor.CommonExecuteResult(new Exception(FormatHelper.GetWord("TSExecutionTimeout")));
        public virtual void Stop() {
			// The guard makes any second call to Stop do nothing. haveDisposed is set only after
			// the current operation is disposed.
			if(haveDisposed) {
                return;
            }
			currentOperating?.Dispose();
			haveDisposed = true;
			this.OptionTokenSource.Cancel();
			this.OptionTokenSource.Dispose();
			// This takes the same lock as StartTimming, so the timer is not disposed while a start
			// is setting it up.
			lock(timmerStartLocker) {
				if(Timmer != null) {
					Timmer.Stop();
					Timmer.Dispose();
				}
			}
			DisConnectTempPressureProvider();
			DisConnectRainFallProvider();
			if(this.CmdManager != null) {
				// Callbacks are detached before Close, so the command manager no longer delivers
				// command strings, logs or bytes to this manager.
				this.CmdManager.SetCmdLogReceiveCallBack(null);
				BaseTsCmdSendReceiveController tr = this.CmdManager as BaseTsCmdSendReceiveController;
				if(tr != null) {
					tr.SetCmdStringReceiveCallBack(null, false);
					tr.SetBytesReceiveCallBack(null);
				}
				this.CmdManager.Close();
			}
			// Any later property change notifies nobody.
			this.PropertyChanged = null;
			// MaskSignal calls StopTimming. Because haveDisposed is already true, stopTimming only
			// clears IsTimming and returns.
			MaskSignal();
			if(this.SendReceiveController != null)
				this.SendReceiveController.Stop();
		}
		public void DisConnectTempPressureProvider()
		{
			if (TempPresureProvider != null)
			{
				// The provider is disposed and the field is nulled, so a repeated call does
				// nothing.
				TempPresureProvider.Dispose();
				TempPresureProvider = null;
			}
		}
		public void DisConnectRainFallProvider()
		{
			if (RainFallProvider != null)
			{
				RainFallProvider.Dispose();
				RainFallProvider = null;
			}
		}

		public void DisConnectWindSpeedProvider()
		{
			if (WindSpeedProvider != null)
			{
				// Stop does not call this method. The wind speed provider is released only when
				// this is called directly.
				WindSpeedProvider.Dispose();
				WindSpeedProvider = null;
			}
		}

		/// <summary> 取得当前的通信介质服务端。
		/// </summary>
		/// <returns></returns>
		private VELVIVIKServer GetServer() {
			VELVIVIKServer server = new VELVIVIKServer(Instrument.LocalIP, Instrument.Localport, Instrument.TimeRefresh);
			this.InterfaceInfo = $"{FormatHelper.GetWord("Local")}:{Instrument.LocalIP}:{Instrument.Localport}";
			// Losing every client marks the link as disconnected and runs onLinkBreak. ReLink and
			// a new client mark it as connected. Handlers set with = replace any earlier one,
			// while those added with += add to it.
			server.AllClientDisposedEvent = async t => {
				IsConnected = false;
				await onLinkBreak(); 
			};
			server.ReLink += async t => {
				this.IsConnected = true;
				await onReLink();      
			};
			server.NewClientConnectEvent = t => {
				this.IsConnected = true;
				return Task.CompletedTask;
			};
			server.OnSeverReStartListen += async (t, e) => {
				await onReBuildConnection(e);
			};
			server.InitiativeDisConnectClientsEvent = async (s, e) => {
				await onActiveReBuildConnection(e);
			};
			return server;
		}

		public double AvgResponseInv {
			get {
				// Returns 0 when no command manager exists.
				if(CmdManager == null)
                    return 0;
				return CmdManager.AvgResponseInv;
			}
		}

        /// <summary> 取得或设置是否使用线程池中的线程执行I/O操作 </summary>
        protected static bool UseIOThread { get; set; } = false;
		/// <summary> 取得或设置是否使用线程池中的线程执行IO操作 </summary>
		protected static bool UseThreadPool { get; set; } = true;

		/// <summary> 仪器ID，这个是仪器真实的ID </summary>
		public string InstrumentID { get; internal set; }
        [Obsolete]
		public virtual bool IsBusy() {
			// Busy only while the timer runs and a timeout action is set. Being busy also
			// broadcasts a message.
			bool busy = IsTimming && DoAfterTimmerTimeOut != null;
			if(busy) {
				DisMsg(FormatHelper.GetWord("The_previous_operation_was_not_completed"), false);
			}
			return busy;
		}
		private class trackOption : CancelableOperation {
			public CancellationToken Token => this.innerToken.Token;
		}
		private void initialTimmer() {
			// ReceiveTimeOut is in seconds, so 5 gives 5000 ms. With AutoReset off, each Start
			// fires Elapsed at most once.
			Timmer = new System.Timers.Timer(Instrument.ReceiveTimeOut * 1000);
			Timmer.AutoReset = false;
			Timmer.Elapsed += Timmer_Elapsed;
		}
		private void Timmer_Elapsed(object sender, ElapsedEventArgs e) {
			if(haveDisposed)
				return;
			// IsTimming is cleared before the callback runs. The callback may therefore start a
			// new countdown.
			IsTimming = false;
			DoAfterTimmerTimeOut?.Invoke(this);
		}
		protected Action<TSComunicationManager> DoAfterTimmerTimeOut {
			get => doAfterTimmerTimeOut;
			set {
				doAfterTimmerTimeOut = value;
				// Clearing the action also stops the timer.
				if(value == null) {
					stopTimming();
				}
			}
		}
		/// <summary> 倒计时到达时需要执行操作 </summary>
		/// <param name="doAfterTimmerTimeOut">倒计时到来时的回调函数</param>
		/// <param name="secondToTimeOut">倒计时间，秒</param>
		protected void StartTimming(Action<TSComunicationManager> doAfterTimmerTimeOut, int? secondToTimeOut = null) {
			// The wrapper first tells the command sender that its callback was cancelled, then
			// runs the caller's action. It is stored even when the timer cannot be started below.
			DoAfterTimmerTimeOut = value => {
				if(haveDisposed )
					return;
				var sender = GetCMDSender();
				if(sender != null) {
					sender.NotifyCallBackCacnelled();
				}
				doAfterTimmerTimeOut?.Invoke(this);
			};
			if(this.haveDisposed)
				return;
			// If another thread holds the lock, this start is skipped without waiting.
			if(!Monitor.TryEnter(timmerStartLocker)) {
				return;
			}
			if(Timmer == null) {
				Monitor.Exit(timmerStartLocker);
				return;
			}try {
				// An explicit value wins, so 3 gives 3000 ms. A zero or negative interval makes
				// the Interval setter throw, and the empty catch leaves the timer stopped.
				if(secondToTimeOut != null || this.Instrument == null) {
					Timmer.Interval = secondToTimeOut.Value * 1000;
				}
				else {
					Timmer.Interval = this.Instrument.ReceiveTimeOut * 1000;
				}
				IsTimming = true;
				Timmer.Start();
			}
			catch {

			}
			finally {
				Monitor.Exit(timmerStartLocker);
			}
		}
		public void StopTimming() {
			DoAfterTimmerTimeOut = null;
			stopTimming();
		}
		private void stopTimming() {
			// IsTimming is cleared even when the method returns early because the manager is
			// disposed or the lock is busy.
			this.IsTimming = false;
			if(haveDisposed)
				return;
			// This lock differs from timmerStartLocker, so a stop does not wait for a start in
			// progress.
			if(!Monitor.TryEnter(timmerStopLocker)) {
				return;
			}
			var timmer = Timmer;
			if(timmer == null) {
				Monitor.Exit(timmerStopLocker);
				return;
			}
			try {
				if(this.Instrument != null) {
					var time = this.Instrument.ReceiveTimeOut;
					// This restores the default interval that a custom StartTimming value may have
					// replaced.
					timmer.Interval = time * 1000;
				}
				timmer.Stop();
			}
			catch {
			}
			finally {
				Monitor.Exit(timmerStopLocker);
			}
		}
        
		/// <summary>
		/// After Stop disposes the source, reading this property throws ObjectDisposedException.
		/// </summary>
		public CancellationToken OptionToken => OptionTokenSource.Token;

		protected void DisMsg(string disMsg, bool isCmd) {
			// The debug console echo happens before the empty-message check. Broadcasts are
			// prefixed with the instrument name.
			if(Debugger.IsAttached) {
				Console.WriteLine(Instrument.Name + " : " + disMsg);
			}
			if(string.IsNullOrEmpty(disMsg))
				return;
			if(TsMsgBroadCastEvent == null)
				return;
			TsMsgBroadCastEvent.Invoke(this, Instrument.Name + " : " + disMsg, isCmd);
		}

		public ITsFunctionExecutor GetCMDSender() {
			// This may be null before a command manager is created or when none exists.
			return CmdManager;
		}

		public virtual void MaskSignal() {
			// Stopping the timer and nulling every result callback means that late replies or
			// timeouts trigger no handler.
			StopTimming();
			if(CmdManager != null) {
				CmdManager.SetCmdStringReceiveCallBack(null, false);
			}
			DoAfterTimmerTimeOut = null;
			DoAfterGetFace = null;
			DoAfterGetAngleAbnormal = null;
			DoAfterTurningTimeOut = null;
			DoAfterFinishTurning = null;
			DoAfterGetAngleTimeOut = null;
			DoAfterGetSDTimeOut = null;
			DoAfterSetAngleTimeOut = null;
			DoAfterSetAngle = null;
			DoAfterSetReflectorAbnormal = null;
			DoAfterSetReflectorSuccess = null;
			DoAfterSetReflectorTimeOut = null;
			DoAfterNoTargetFoundOnGetSD = null;
			DoAfterGetSD = null;
			DoAfterGetAngle = null;
			DoAfterDip_Angle_Gauge = null;
			DoAfterGetSDAbnormal = null;
			DoAfterGetBubleData = null;
			DoAfterGetBubleDataTimeOut = null;
			DoAfterGetFineAdjust = null;
			DoAfterGetFineAdjustTimeOut = null;
			DoAfterSetUserAtrState = null;
			DoAfterSetUserAtrStateTimeOut = null;
			DoAfterGetFaceTimeOut = null;
			DoAfterFineAdjustTargetNoFound = null;
			DoAfterOnlyAngleMeasurementValidOnGetSD = null;
			DoAfterWithOutFullCorrectionOnGetAngle = null;
			DoAfterWithOutFullCorrectionOnGetSD = null;
			DoAfterGetInstrumentName = null;
			DoAfterGetInstrumentNameTimeOut = null;
			DoAfterAccuracyCannotBeGuaranteedOnGetSD = null;
			DoAfterGetInstrumentID = null;
			DoAfterGetInstrumentIDTimeOut = null;
			DoAfterStartTrackTimeOut = null;
			DoAfterLockFailWhileTracking = null;
			DoAfterStartTrackAbormal = null;
			DoAfterGetAngleTimeOut = null;
			DoAfetAutoStudyFinish = null;
			DoAfterGetAutoStudyPointData = null;
			DoAfetAutoStudyTimeOut = null;
			DoAfterGetTemperatureAndPressure = null;
			DoAfterGetTemperatureAndPressureAbnormal = null;
			DoAfterGetTemperatureAndPressureTimeOut = null;
			DoAfterSetSearchRangeSuccess = null;
			DoAfterSetSearchRangeAbnormal = null;
			DoAfterSetSearchRangeTimeOut = null;
			DoAfterSetInclineSwitchAbnormal = null;
			DoAfterSetInclineSwitchSuccess = null;
			DoAfterSetInclineSwitchTimeOut = null;
			DoAfterGetInclineSwitchAbnormal = null;
			DoAfterGetInclineSwitchTimeOut = null;
			DoAfterGetInclineSwitch = null;
			DoAfterGetPowerPercentage = null;
			DoAfterGetPowerPercentageTimeOut = null;
			DoAfterGetPrismConst = null;
			DoAfterGetPrismConstTimeOut = null;
			DoAfetGetPrismCoordiante = null;
		}

        public QuariLor.CommonExecuteResult WriteLine(string cmd) {
            // CmdManager must be set. The second argument is always false here.
            return CmdManager.WriteLine(cmd, false);
        }
    }
}
