/*
 * Keeps a serial-profile Bluetooth link open and passes its incoming bytes on to the base class.
 * BaseBluetoothManager<C> holds the connection loop for any client type.
 * ConnectBlueToothDriveAndStartReceive gets a client through GetClient. When IsUseIOThread is set,
 * LoopRead then starts an asynchronous read whose callback, ReceiveCallback, hands the bytes to
 * risNewBytesReceive and starts the next read. A failed or zero-length read raises LinkBreakEvent
 * and calls reConnected, which stops the old client and connects again while holding the
 * reConectObj lock. BluetoothManager supplies the InTheHand client for one paired device, and its
 * Stop marks the manager disposed so the read chain and reconnection both end.
 */
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using InTheHand.Windows.Forms;
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Threading;
using System.IO;

namespace AlveTix.GalrerenComunication
{
    /// <summary>
    /// 保存蓝牙目前可用的状态，提供蓝牙调用方式与数据解析方法
    /// </summary>
    /// <typeparam name="C">蓝牙类型</typeparam>
    [Description("子类必须实现IBluetoothManager")]
    public abstract class BaseBluetoothManager<C> : PortStatusManager where C : class
    {
        /// <summary>
        /// Hooks the subclass fills in. IsShutDown is checked before each read, write and
        /// reconnect, so once it is true every loop stops.
        /// </summary>
        protected abstract bool IsShutDown();
        protected abstract Stream GetOutputStream(C client);
        protected abstract Stream GetInputStream(C client);
        protected abstract bool IsClientConnected(C client);
        protected abstract C GetClient();
        protected abstract void ClientStop(C client);

        private static Exception ClientNoConnectedException = new Exception("蓝牙未连接");

        /// <summary>
        /// 当前蓝牙对象
        /// </summary>
        protected C client
        {
            get; set;
        }

        /// <summary>
        /// A single result object reused by every LoopRead call. Each call resets IsSuccess, so a
        /// result kept from an earlier call changes when LoopRead runs again.
        /// </summary>
        protected CommonExecuteResult loopRes = new CommonExecuteResult();

        /// <summary>
        /// 当通讯状态断开/异常时触发
        /// </summary>
        public event Action<IBluetoothManager> LinkBreakEvent;

        /// <summary>
        /// Starts one asynchronous read into state.buffer and returns without waiting for data.
        /// ReceiveCallback runs when bytes arrive and calls LoopRead again, so the chain continues
        /// until a read fails, returns zero bytes or the manager shuts down. A null client or a
        /// shut-down manager returns failure without touching the stream.
        /// </summary>
        protected virtual CommonExecuteResult LoopRead(C client, StateObjectBluetooth<C> state)
        {
            if (client == null)
            {
                return new CommonExecuteResult(new Exception("对象已释放"));
            }
            var LoopRes = this.loopRes;
            LoopRes.IsSuccess = false;
            if (IsShutDown())
            {
                LoopRes.InnerException = new Exception("对象已释放");
                return LoopRes;
            }
            try
            {
                var stream = GetOutputStream(client);
                stream.BeginRead(state.buffer, 0, StateObjectBluetooth<C>.BufferSize, new AsyncCallback(ReceiveCallback), state);
                LoopRes.IsSuccess = true;
                return LoopRes;
            }
            catch (Exception ex)
            {
                risMsgBroadCast(ex.Message, true);
                LoopRes.InnerException = ex;
                return LoopRes;
            }
        }

        /// <summary>
        /// Finishes the pending read. The steps run in a fixed order: received bytes are handed on
        /// before the next read starts, so data keeps its order, and reconnection only runs after
        /// the chain has stopped.
        /// </summary>
        protected async void ReceiveCallback(IAsyncResult ar)
        {   //异步回调
            if (IsShutDown())
                return;
            StateObjectBluetooth<C> state = (StateObjectBluetooth<C>)ar.AsyncState;
            C client = state.workSocket;
            int bytesRead = 0;
            bool readSuccess = false;
            try
            {
                var peerStream = GetOutputStream(client);
                bytesRead = peerStream.EndRead(ar);
                readSuccess = true;
            }
            catch (Exception e)
            {
                risMsgBroadCast(e.Message, true);
                // An exception from EndRead counts as a lost link: listeners are told and the read
                // chain ends here.
                LinkBreakEvent?.Invoke(this as IBluetoothManager);
                readSuccess = false;
                //线程退出循环
            }
            // A zero-byte read with no exception means the remote side closed the link.
            if (readSuccess && bytesRead == 0)
            {
                LinkBreakEvent?.Invoke(this as IBluetoothManager);
                readSuccess = false;
            }
            if (bytesRead > 0)
            {
                await risNewBytesReceive(state.buffer, bytesRead);
            }
            if (readSuccess)
            {
                // The next read is chained only after a good read. If starting it fails, the link
                // is rebuilt below.
                readSuccess = LoopRead(client, state).IsSuccess;
            }
            if (!readSuccess)
            {    //清空原来的对象 ，尝试重新连接
                reConnected();
            }
        }
        private object reConectObj = new object();

        /// <summary>
        /// Stops the current client and, if a connection has succeeded before, connects again,
        /// blocking until the attempt ends. TryEnter makes a concurrent caller return at once
        /// instead of queueing a second reconnection while one is in progress.
        /// </summary>
        private void reConnected()
        {
            if (Monitor.TryEnter(reConectObj))
            {
                try
                {
                if (IsShutDown())
                {
                    return;
                }
                if (this.client != null)
                {
                    this.ClientStop(client);
                    client = null;
                }
                // This flag is set only once ConnectBlueToothDriveAndStartReceive has got past its
                // GetClient step, so a device that never connected is not retried here.
                if (IsBluetoothDeviceInfoCorrect)
                {
                    ConnectBlueToothDriveAndStartReceive().Wait();
                }
                }
                finally
                {
                    Monitor.Exit(reConectObj);
                }
            }
        }

        protected bool IsBluetoothDeviceInfoCorrect = false;

        /// <summary>
        /// Creates the client and, when IsUseIOThread is set, starts the read chain. Otherwise
        /// callers read through Read. Success needs a connected client and, with the read chain, a
        /// started read. Only then is risReadyForConnetInstrEvent awaited.
        /// </summary>
        protected async Task<CommonExecuteResult> ConnectBlueToothDriveAndStartReceive()
        {
            var res = new CommonExecuteResult();
            if (IsShutDown())
            {
                res.InnerException = new Exception("对象已释放");
                return res;
            }
            // Monitor is reentrant, and the code before the first await runs on the caller's
            // thread. So when reConnected already holds reConectObj on this thread, TryEnter
            // succeeds. If another thread holds it, GetClient is skipped and the existing client
            // is used.
            if (Monitor.TryEnter(reConectObj))
            {
                try
                {
                    this.client = GetClient();
                }
                catch (Exception ex)
                {
                    // A failed connect is recorded in LastError and broadcast, and
                    // IsBluetoothDeviceInfoCorrect is left unchanged.
                    LastError = ex.Message;
                    risMsgBroadCast(ex.Message, true);

                    res.InnerException = ex;
                    return res;
                }
                finally
                {
                    Monitor.Exit(reConectObj);
                }
            }
            IsBluetoothDeviceInfoCorrect = true;
            if (IsUseIOThread)
            {
                var lres = LoopRead(client, new StateObjectBluetooth<C>(client));
                if (IsClientConnected(client) && lres.IsSuccess)
                {
                    await risReadyForConnetInstrEvent(this);
                    res.IsSuccess = true;
                    return res;
                }
                else
                {
                    res.InnerException = lres.InnerException;
                    return res;
                }
            }
            else
            {
                if (IsClientConnected(client))
                {
                    await risReadyForConnetInstrEvent(this);
                    res.IsSuccess = true;
                }
                return res;
            }
        }

        /// <summary>
        /// 同步阻塞式的read函数，仅用于小批量数据发送后的数据接收
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (client == null)
            {
                return -1;
            }
            bool readSuccess = false;
            int result;
            try
            {

                result = GetOutputStream(client).Read(buffer, offset, count);
                readSuccess = true;
            }
            catch
            {
                readSuccess = false;
                LinkBreakEvent?.Invoke(this as IBluetoothManager);
                result = -1;
            }
            if (!readSuccess)
            {//清空原来的对象 ，尝试重新连接
                reConnected();
            }
            return result;
        }

        /// <summary>
        /// Writes the first count bytes of Content and flushes. A failure while not shut down is
        /// broadcast through DoAfterConnectError but does not call reConnected. The exception is
        /// returned in the result.
        /// </summary>
        public override CommonExecuteResult WriteBytes(byte[] Content, int count)
        {
            if (IsShutDown())
            {
                return new CommonExecuteResult().SetInnerExecption("端口已关闭");
            }
            if (client == null)
            {
                return new CommonExecuteResult().SetInnerExecption("端口已关闭");
            }
            bool success = false;
            Exception er = null;
            try
            {
                var peerStream = GetInputStream(client);
                peerStream.Write(Content, 0, count);
                peerStream.Flush();
                success = true;
            }
            catch (Exception ex)
            {
                er = ex;
            }
            if (!success)
            {
                if (!IsShutDown())
                {
                    DoAfterConnectError(er);
                }
                return new CommonExecuteResult(er);

            }
            return CommonExecuteResult.Success;
        }

        protected void DoAfterConnectError(Exception ex)
        {
            risMsgBroadCast(ex.Message, true);
        }
    }

    /// <summary>
    /// Bluetooth link to one device over the serial-port service, using the given PIN, which
    /// defaults to 0000.
    /// </summary>
    public class BluetoothManager : BaseBluetoothManager<BluetoothClient>, IBluetoothManager, ISendReceiveController
    {
        private BluetoothDeviceInfo BluetoothDeviceInfo;
        private string PIN;

        /// <summary>
        /// Shows the library's device picker with authenticated, remembered and unknown devices
        /// listed. Returns null if the dialog is not confirmed with OK.
        /// </summary>
        public static InTheHand.Net.Sockets.BluetoothDeviceInfo FindBluetoothDevice()
        {
            SelectBluetoothDeviceDialog dlg = new SelectBluetoothDeviceDialog();
            dlg.ShowAuthenticated = true;
            dlg.ShowRemembered = true;
            dlg.ShowUnknown = true;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                return dlg.SelectedDevice;
            }
            return null;
        }

        /// <summary>
        /// Runs a discovery and keeps only the devices the system remembers. An exception returns
        /// the devices collected so far, possibly none.
        /// </summary>
        public static List<InTheHand.Net.Sockets.BluetoothDeviceInfo> FindBluetoothDevices()
        {
            var list = new List<InTheHand.Net.Sockets.BluetoothDeviceInfo>();
            try
            {
                using (var discoverer = new InTheHand.Net.Sockets.BluetoothClient())
                {
                    var devices = discoverer.DiscoverDevices();
                    foreach (var device in devices)
                    {
                        if (device.Remembered)
                        {
                            list.Add(device);
                        }
                    }

                    return list;
                }
            }
            catch { }
            return list;
        }

        public static void SetPin(BluetoothClient client, BluetoothDeviceInfo BluetoothDeviceInfo, string PIN)
        {
            client.SetPin(BluetoothDeviceInfo.DeviceAddress, PIN);
        }

        /// <summary>
        /// 根据蓝牙地址获取蓝牙对象
        /// Windows蓝牙，传入的address ，当InTheHand.Net.dll没有引用，获取BluetoothAddress对象时，
        /// 会提示Win32Exception异常
        /// 当没有Windows蓝牙，获取BluetoothAddress对象时，会提示PlatformNotSupportedException
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static CommonExecuteResult<BluetoothDeviceInfo> GetBluetoothDeviceInfo(string address)
        {

            var res = new CommonExecuteResult<InTheHand.Net.Sockets.BluetoothDeviceInfo>();
            var addressstr = address.Replace(":", "");
            try
            {
                // For "00:11:22:33:44:55" the colons are removed and "001122334455" is parsed as
                // hexadecimal. BitConverter then gives the value's 8 bytes in the machine's byte
                // order, lowest byte first on little-endian hardware. A malformed string throws,
                // and the exception is returned as InnerException.
                var longAdr = long.Parse(addressstr, System.Globalization.NumberStyles.AllowHexSpecifier);
                var btAdress = BitConverter.GetBytes(longAdr);

                return res.SetContent(new BluetoothDeviceInfo(new InTheHand.Net.BluetoothAddress(btAdress)));
            }
            catch (PlatformNotSupportedException nopaltform)
            {
                return res.SetInnerExecption(new Exception("请检查Windows蓝牙是否开启", nopaltform));
            }
            catch (Exception ex)
            {
                return res.SetInnerExecption(ex);
            }
        }
        private object disposdObj = new object();
        /// <summary>
        /// Setting this is one-way: once Stop sets it, IsShutDown is true and Start can no longer
        /// connect.
        /// </summary>
        private bool haveDisposed = false;

        public BluetoothManager(BluetoothDeviceInfo BluetoothDeviceInfo, string pin = "0000")
        {
            this.BluetoothDeviceInfo = BluetoothDeviceInfo;

            State = "等待蓝牙设备响应...";
            StateCode = ReceiverState.WaittingForBluetoothDevice;

            PIN = pin;
        }
        public ConnectMethod Connect_Mtd => ConnectMethod.Bluetooth;

        /// <summary>
        /// Connects once. A later call after a success returns success without reconnecting.
        /// .Result blocks the caller until the connection attempt and the ready event finish.
        /// </summary>
        public override CommonExecuteResult Start()
        {
            var res = new CommonExecuteResult();
            if (haveStarted)
            {
                res.IsSuccess = true;
                return res;
            }
            var startRes = ConnectBlueToothDriveAndStartReceive().Result;
            haveStarted = startRes.IsSuccess;
            return startRes;
        }

        /// <summary>
        /// Marks the manager disposed before stopping the client, so a read callback that completes
        /// afterwards returns at its IsShutDown check instead of reconnecting. A repeat call, or
        /// one that finds the lock taken, does nothing.
        /// </summary>
        public override void Stop()
        {
            if (Monitor.TryEnter(disposdObj))
            {
                if (haveDisposed)
                {
                    Monitor.Exit(disposdObj);
                    return;
                }

                haveStarted = false;
                haveDisposed = true;
                ClientStop(client);

                Monitor.Exit(disposdObj);
            }
        }

        protected override bool IsShutDown()
        {
            return haveDisposed;
        }

        protected override Stream GetOutputStream(BluetoothClient client)
        {
            return client.GetStream();
        }

        protected override bool IsClientConnected(BluetoothClient client)
        {
            return client.Connected;
        }

        /// <summary>
        /// Sets the PIN before connecting, then connects to the serial-port service. Connect blocks
        /// and throws on failure, so InterfaceInfo is only set after a successful connect.
        /// </summary>
        protected override BluetoothClient GetClient()
        {
            var client = new BluetoothClient();
            SetPin(client, BluetoothDeviceInfo, PIN);
            client.Connect(BluetoothDeviceInfo.DeviceAddress, BluetoothService.SerialPort);//蓝牙连接
            InterfaceInfo = $"{BluetoothDeviceInfo.DeviceName}:{BluetoothDeviceInfo.DeviceAddress}";
            return client;
        }

        /// <summary>
        /// Each close step has its own try, so a failure in one still lets the later ones run.
        /// Every exception is ignored.
        /// </summary>
        protected override void ClientStop(BluetoothClient client)
        {
            if (client == null)
            {
                return;
            }
            try
            {
                client.GetStream().Close();
            }
            catch
            {

            }
            try
            {
                client.GetStream().Dispose();
            }
            catch
            {

            }
            try
            {
                client.Close();
            }
            catch
            {

            }
            try
            {
                client.Dispose();
            }
            catch
            {

            }

        }

        protected override Stream GetInputStream(BluetoothClient client)
        {
            return this.client.GetStream();
        }
    }
}
