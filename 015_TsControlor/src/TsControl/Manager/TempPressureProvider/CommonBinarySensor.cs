/*
 * Reads one value of type T from a sensor over a byte connection. Start chooses the connection
 * manager and keeps it in ComManager. GetValueAsync then sends the protocol's read command over
 * and over and buffers the parsed replies until an accepted average is ready. Only one read is
 * tracked at a time, through CurrentOperating, so a new read or StopGetValue disposes the previous
 * one. SensorReadingSetting, ComParam and SensorProtocol (for example set through
 * setComParamAndProtocol) are used directly by Start and the reads, so they must be set first.
 * Dispose stops reading and releases the connection and the message callback.
 */
using QuariLor;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using QuataLor.Async;
using TsControlor;
using TsControlor.Manager;
using TsControlor.Manager.TempPressureProvider;

namespace TsControl.Manager.TempPressureProvider
{
    public abstract class CommonBinarySensor<T> : BaseSensor<T>, ISensor<T>
    {
        /// <summary>
        /// 优先使用天线系统的连接
        /// </summary>
        private TSComunicationManager ts;
        /// <summary>
        /// Set by InitialSensor and cleared by Dispose; start reuses its connection when its
        /// instrument matches ComParam.
        /// </summary>
        public TSComunicationManager TS
        {
            get
            {
                return ts;
            }
            set
            {
                ts = value;
            }
        }
        public ISensorProtocol<T> SensorProtocol { get; set; }

        /// <summary>
        /// Starts as default(T) with DateTime.MinValue, so no completed read has happened yet; it
        /// is updated only when an average is accepted, and then holds that round's last single
        /// reading.
        /// </summary>
        public Tuple<T, DateTime> LatestValue { get; private set; } = new Tuple<T, DateTime>(default(T), DateTime.MinValue);

        protected virtual CommonSensorCommArgs ComParam { get; set; } = new CommonSensorCommArgs();

        /// <summary>
        /// Replaced only by a successful Start; single reads return CONNECT_BREAK_RESULT while it
        /// is null.
        /// </summary>
        private ICommManager ComManager { get; set; }

        /// <summary>
        /// 启动连接
        /// </summary>
        /// <returns></returns>
        public async Task<CommonExecuteResult> Start()
        {
            // Only a CommManager opened by this sensor is stopped here, never a TSCommManager; if
            // start then fails, ComManager still refers to the stopped manager.
            if (ComManager is CommManager commManager) { commManager.Stop(); }
            var res = await start();
            if (res.IsSuccess)
            {
                ComManager = res.Content;
            }
            return res;
        }

        protected virtual async Task<CommonExecuteResult<ICommManager>> start()
        {
            // When TS.Instrument.IsSaveAs(ComParam) holds, the sensor reuses the TS connection and
            // opens no port of its own.
            if (TS != null && TS.Instrument.IsSaveAs(ComParam))
            {
                return new CommonExecuteResult<ICommManager>(new TSCommManager(ts));
            }
            // Messages from the port manager are forwarded with this sensor as the sender.
            var commManager = new CommManager(ComParam); commManager.MsgBroadCast = (msg) => { MsgBroadCast?.Invoke(msg, this); };
            // On failure the start error is wrapped and returned, and Start leaves ComManager
            // unchanged.
            var res = await commManager.Start(); if (res.IsSuccess) { return new CommonExecuteResult<ICommManager>(commManager); }
            else { return new CommonExecuteResult<ICommManager>(res); }
        }

        /// <summary>
        /// 是否用天线机箱的连接方式获取数据
        /// </summary>
        public bool IsUseTsCnnTunnel
        {
            get
            {
                return ComManager is TSCommManager;
            }
        }

        /// <summary>
        /// 终止获取传感器值
        /// </summary>
        [Description("用户主动停止获取温度气压")]
        private volatile bool isDisposed = false;


        private DateTime lastSendCmdTime = DateTime.Now;

        public override void Dispose()
        {
            if (isDisposed)
            {
                return;
            }
            // Set before the teardown, so a second call returns at once.
            isDisposed = true;
            StopGetValue();

            // The port is stopped only if it was opened by this sensor and its settings do not
            // match the TS instrument, which may still be using it.
            if (ComManager is CommManager oldComManager && (TS == null || !ComParam.IsSaveAs(TS.Instrument)))
            {
                oldComManager.Stop();
                oldComManager = null;
            }

            // Dropping both references means no more messages are sent from this sensor after
            // disposal.
            TS = null;
            MsgBroadCast = null;
        }


        /// <summary>
        /// 传感器的设置参数
        /// </summary>
        public virtual ISensorReadingSetting SensorReadingSetting { get; set; }


        private string userData { get; set; } = string.Empty;

        /// <summary>
        /// Broadcasts the raw bytes as ASCII text before parsing; a null result makes the receive
        /// callback keep waiting for more bytes.
        /// </summary>
        protected virtual T GetValue(byte[] bytes, int count)
        {
            if (SensorProtocol == null) { return default(T); }
            MsgBroadCast?.Invoke(FormatHelper.GetWord("Sensor_return_format", Encoding.ASCII.GetString(bytes, 0, count)), this);
            return SensorProtocol.GetValue(bytes, count);
        }

        public virtual string GetUserData()
        {
            return userData;
        }

        public virtual CommonExecuteResult SetUserData(string userData)
        {
            this.userData = userData;
            return CommonExecuteResult.Success;
        }

        /// <summary>
        /// ComParam is stored as soon as userData parses, even if the protocol checks that follow
        /// fail. The protocol is the first plugin of type P, loaded from dllDir with dllPatterns,
        /// whose Name equals ProtocolName. Each failure returns a result that carries an exception
        /// instead of throwing.
        /// </summary>
        protected CommonExecuteResult setComParamAndProtocol<P>(string userData, string dllDir, string[] dllPatterns)
            where P : ISensorProtocol<T>
        {
            var comm = AlveTix.OtherModel.PlatFormTool.GetUserArgs<CommonSensorCommArgs>(userData);
            if (comm == null) { return new CommonExecuteResult(new Exception(FormatHelper.GetWord("Sensor_communication_configuration_not_completed"))); }
            ComParam = comm;
            if (string.IsNullOrEmpty(comm.ProtocolName)) { return new CommonExecuteResult(new Exception(FormatHelper.GetWord("The_sensor_is_not_configured_with_a_communication_protocol"))); }

            SensorProtocol = AlveTix.OtherModel.PlugInTool.GetInstances<P>(dllDir, dllPatterns)
                .FirstOrDefault(t => t.Name == comm.ProtocolName);
            if (SensorProtocol == null) { return new CommonExecuteResult(new Exception(FormatHelper.GetWord("Sensor_for_protocol_not_found_format", comm.ProtocolName))); }
            return CommonExecuteResult.Success;
        }

        /// <summary>
        /// 初始化传感器
        /// </summary>
        /// <param name="info"></param>
        /// <param name="tSComunicationManager">优先使用天线系统的连接,但是恒温控制器项目不适用</param>
        public CommonExecuteResult InitialSensor(
            ISensorReadingSetting info, TSComunicationManager tSComunicationManager, string userData)
        {
            // Only stores the settings, connection and user data; Start must still be called to
            // choose a connection manager.
            SensorReadingSetting = info;
            TS = tSComunicationManager;
            return SetUserData(userData);
        }

        public virtual void StopGetValue()
        {
            // The receive callback is detached first, so late bytes cannot complete a read that is
            // being torn down.
            if (ComManager != null) { ComManager.OnNewBytesReceive = null; }
            currentOperating?.Dispose();
            CurrentOperating = null;
        }

        private IDisposable currentOperating = null;

        protected IDisposable CurrentOperating
        {
            set
            {
                // The swap is atomic, so two threads setting the slot at once cannot both keep the
                // same old operation; the replaced operation is disposed and any exception from
                // that is swallowed.
                var oldCO = Interlocked.Exchange(ref currentOperating, value);
                if (oldCO != null && oldCO != value)
                {
                    try { oldCO.Dispose(); } catch { }
                }
            }
        }

        /// <summary>
        /// Makes up to MaxReadTime single reads, each limited by waitTimeOutMs, and adds each
        /// success to the base buffer. Once at least MinReadTime values are buffered and
        /// GetAvgValue returns non-null, that average completes the operation. Example: with
        /// MinReadTime 5 and MaxReadTime 20, an average is first tried after the fifth good
        /// reading; after 20 attempts without one, the result is the overflow error.
        /// </summary>
        public virtual CancelableOperation<TSExecuteResult<T>> GetValueAsync(int waitTimeOutMs)
        {
            var res = new CancelableOperation<TSExecuteResult<T>>(async (token) =>
            {
                TaskCompletionSource<TSExecuteResult<T>> tcs = null;
                Completation completation = null;
                using (token.RegistComplete(out tcs, out completation))
                {
                    // The loop also ends on cancellation, or once tcs has already been completed
                    // through the registration.
                    for (int readTime = 0; readTime < SensorReadingSetting.MaxReadTime && !token.Token.IsCancellationRequested && !tcs.Task.IsCompleted; readTime++)
                    {
                        TSExecuteResult<T> readRes;
                        using (var operation = getValueAsync(waitTimeOutMs, token.Token))
                        {
                            readRes = await operation.Start();
                        }
                        // A failed attempt still counts toward MaxReadTime but skips the delay.
                        if (!readRes.IsSuccess) { continue; }

                        var value = readRes.Content;
                        AddToBuffer(value);
                        if (BufferCount >= SensorReadingSetting.MinReadTime)
                        {
                            var avg = GetAvgValue();
                            if (avg != null)
                            {
                                LatestValue = new Tuple<T, DateTime>(value, DateTime.Now);
                                // The buffer is cleared so that the next call starts from fresh
                                // readings.
                                ClearBuffer();
                                tcs.CommonSafeComplete(new TSExecuteResult<T>(avg), completation);
                                return await tcs.Task;
                            }
                        }

                        try
                        {
                            // ReadInterval is in seconds; a cancelled delay throws, which ends the
                            // loop and falls through to the error completion below.
                            await Task.Delay(TimeSpan.FromSeconds(SensorReadingSetting.ReadInterval), token.Token).ConfigureAwait(false);
                        }
                        catch
                        {
                            break;
                        }
                    }

                    tcs.CommonSafeComplete(new TSExecuteResult<T>(new Exception(FormatHelper.GetWord("Reading_times_overflow_still_cannot_obtain_a_stable_value_format", SensorReadingSetting.MaxReadTime))), completation);
                    return await tcs.Task.ConfigureAwait(false);
                }
            }, waitTimeOutMs);
            // Storing the new operation disposes any earlier one, so only the latest GetValueAsync
            // stays tracked.
            CurrentOperating = res;
            return res;
        }

        private CancelableOperation<TSExecuteResult<T>> getValueAsync(int waitTimeOutMs, CancellationToken parentToken)
        {
            // Each attempt has its own timeout and is given parentToken through WithToken.
            return new CancelableOperation<TSExecuteResult<T>>(t => GetValueAsyncCore(t), waitTimeOutMs)
                .WithToken(parentToken).SetName(nameof(getValueAsync));
        }

        private async Task<TSExecuteResult<T>> GetValueAsyncCore(InnerToken token)
        {
            TaskCompletionSource<TSExecuteResult<T>> tcs = null;
            Completation completation = null;
            using (token.RegistComplete(out tcs, out completation))
            {
                // With no connection the attempt fails at once instead of waiting for the timeout.
                if (ComManager == null) { return TSExecuteResult<T>.CONNECT_BREAK_RESULT; }
                // This replaces any earlier callback; a chunk that does not parse leaves tcs
                // pending, so a later chunk can still complete it.
                ComManager.OnNewBytesReceive = (bytes, count) =>
                {
                    //解析到了气压
                    var value = GetValue(bytes, count);
                    if (value == null)
                    {
                        //没找到
                        return Task.CompletedTask;
                    }

                    tcs.CommonSafeComplete(new TSExecuteResult<T>(value), completation);
                    return Task.CompletedTask;
                };

                // The command is sent only after the callback is attached, so a fast reply is not
                // missed.
                var sendCom = ComManager.WriteByte(SensorProtocol.ReadCmd);//读取温度和气压
                if (!sendCom.IsSuccess)
                {
                    // A write failure ends the attempt immediately with the write's own result.
                    tcs.CommonSafeComplete(sendCom, completation);/*设备已经被拔出或者串口崩溃了都是的*/
                }
                var actual = await tcs.Task;
                // The callback is detached after completion, so later bytes do not reach this
                // attempt.
                ComManager.OnNewBytesReceive = null;
                return actual;
            }
        }
    }
}
