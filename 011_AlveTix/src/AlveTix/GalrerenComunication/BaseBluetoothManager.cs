/*
 * Keeps one Bluetooth client of type C connected and turns its stream into the byte feed of
 * PortStatusManager. ConnectBlueToothDriveAndStartReceive gets the client from GetClient. When
 * IsUseIOThread is set, it starts a chain in which LoopRead arms an asynchronous read and
 * ReceiveCallback delivers the bytes and arms the next one; otherwise callers pull data through
 * Read. A failed read, or a zero-byte read on the callback path, raises LinkBreakEvent and leads
 * to reConnected, which stops the old client and connects again. The client field, the reConectObj
 * lock and IsBluetoothDeviceInfoCorrect are shared by the callback thread and by callers of Read
 * and WriteBytes.
 */
using InTheHand.Net.Sockets;
using QuariLor;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace AlveTix.GalrerenComunication
{
    /// <summary>
    /// Handlers of LinkBreakEvent receive `this as IBluetoothManager`, so a subclass that does not
    /// implement that interface passes null to them.
    /// </summary>
    [Description("子类必须实现IBluetoothManager")]
    public abstract class BaseBluetoothManager<C> : PortStatusManager where C : class
    {
        /// <summary>
        /// 获取连接的客户端
        /// </summary>
        protected C client { get; set; }

        /// <summary>
        /// 链接断开时间
        /// </summary>
        public event Action<IBluetoothManager> LinkBreakEvent;


        /// <summary>
        /// After the null-client check, LoopRead returns this same instance on every call, so a
        /// caller must read IsSuccess before the next read is armed.
        /// </summary>
        protected CommonExecuteResult loopRes = new CommonExecuteResult();
        /// <summary>
        /// Arms a single asynchronous read of up to 10240 bytes into state.buffer, so that buffer
        /// must hold at least that many bytes. Completion runs ReceiveCallback, which calls back
        /// into LoopRead, and that keeps the read loop going.
        /// </summary>
        protected virtual CommonExecuteResult LoopRead(C client, StateObjectBluetooth<C> state)
        {
            if(client == null)
            {
                return new CommonExecuteResult( new Exception("对象已释放"));
            }
            var res = loopRes;
            res.IsSuccess = false;
            if (IsShutDown())
            {
                res.InnerException = new Exception("对象已释放");
                return res;
            }
            try
            {
                var peerStream = GetOutputStream(client);
                // Errors thrown while arming the read, such as a closed stream, are caught below
                // and returned as a failed result rather than thrown.
                peerStream.BeginRead(state.buffer, 0, 10240, new AsyncCallback(ReceiveCallback), state);
                res.IsSuccess = true;
                return res;
            }
            catch (Exception ex)
            {
                risMsgBroadCast(ex.Message, true);
                res.InnerException = ex;
                return res;
            }
        }
        /// <summary>
        /// Handles completion of a BeginRead, in a fixed order. Bytes already read are delivered
        /// first, then the next read is armed. Reconnection happens only if EndRead failed, returned
        /// zero bytes, or the re-arm failed.
        /// </summary>
        protected async void ReceiveCallback(IAsyncResult ar)
        {
            if (IsShutDown())
                return;
            // The client comes from the state captured when the read was armed, which can differ
            // from the current client field after a reconnect.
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
                // LinkBreakEvent is raised here for a failed EndRead and again further down for a
                // zero-byte read, so each kind of break raises it once.
                LinkBreakEvent?.Invoke(this as IBluetoothManager);
                readSuccess = false;
            }
            // A zero-byte read means the peer closed the stream, so it is treated as a link break.
            if (bytesRead > 0)
            {
                // Awaiting delivery before re-arming keeps the next read from overwriting
                // state.buffer while handlers still use it.
                await risNewBytesReceive(state.buffer, bytesRead);
            }
            else if (readSuccess)
            {
                LinkBreakEvent?.Invoke(this as IBluetoothManager);
                readSuccess = false;
            }
            if (readSuccess)
            {
                // The read is re-armed with the same state object and buffer. A failure here leads
                // to reconnection without raising LinkBreakEvent.
                readSuccess = LoopRead(client, state).IsSuccess;
            }
            if (!readSuccess)
            {
                reConnected();
            }
        }
        /// <summary>
        /// Set once ConnectBlueToothDriveAndStartReceive gets past its GetClient step; until then
        /// reConnected only stops the client and does not try to connect.
        /// </summary>
        protected bool IsBluetoothDeviceInfoCorrect = false;
        private object reConectObj = new object();
        /// <summary>
        /// Monitor.TryEnter makes concurrent callers, such as the receive callback and Read, skip
        /// the reconnect instead of queueing, so only one thread rebuilds the link at a time.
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
                    if (client != null)
                    {
                        ClientStop(client);
                        client = null;
                    }
                    if (IsBluetoothDeviceInfoCorrect)
                    {
                        // The async method runs synchronously up to its first await, so its own
                        // TryEnter runs on this thread and succeeds because Monitor locks are
                        // reentrant. Wait blocks this thread until the new client is connected and
                        // its first read is armed.
                        ConnectBlueToothDriveAndStartReceive().Wait();
                    }
                }
                finally
                {
                    Monitor.Exit(reConectObj);
                }
            }
            return;

        }
        /// <summary>
        /// Connects the client and, with IsUseIOThread set, starts the read loop. The result is
        /// successful only if the client reports it is connected, which also raises
        /// risReadyForConnetInstrEvent.
        /// </summary>
        protected async Task<CommonExecuteResult> ConnectBlueToothDriveAndStartReceive()
        {
            CommonExecuteResult res = new CommonExecuteResult();
            if (IsShutDown())
            {
                res.InnerException = new Exception("对象已释放");
                return res;
            }
            //tryLink
            if (Monitor.TryEnter(reConectObj))
            {
                try
                {
                    client = GetClient();
                }
                catch (Exception ex)
                {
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
                //链接数据通道
                var loopRes = LoopRead(client, new StateObjectBluetooth<C>(client));


                // Both conditions are required: a client that connected but whose first read could
                // not be armed is reported as a failure, with the LoopRead exception.
                if (IsClientConnected(client)&& loopRes.IsSuccess)
                {
                    await risReadyForConnetInstrEvent(this);
                    res.IsSuccess = true;
                    return res;
                }
                else
                {                 
                    res.InnerException = loopRes.InnerException;
                    return res;
                }
            }
            if (IsClientConnected(client))
            {
                await risReadyForConnetInstrEvent(this);
                res.IsSuccess = true;
                return res;
            }

            return res;
    
        }


        /// <summary>
        /// Synchronous pull used when no read loop runs. It returns -1 when there is no client or
        /// the read throws, and in the second case it reconnects on the calling thread before
        /// returning. A zero-byte read is returned as is.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (client == null)
            {
                return -1;
            }
            bool readSuccess = false;
            int readNum;
            try
            {
                readNum = GetOutputStream(client).Read(buffer, offset, count);
                readSuccess = true;
            }
            catch
            {
                readSuccess = false;
                LinkBreakEvent?.Invoke(this as IBluetoothManager);
                readNum = -1;
            }
            if (!readSuccess)
            {
                reConnected();
            }
            return readNum;
        }

        private static Exception ClientNoConnectedException = new Exception("蓝牙未连接");
        /// <summary>
        /// Writes the first count bytes of Content and flushes. On failure it only broadcasts the
        /// error unless shut down; it neither raises LinkBreakEvent nor reconnects.
        /// </summary>
        public override CommonExecuteResult WriteBytes(byte[] Content, int count)
        {
 
          
            if (IsShutDown())
                return new CommonExecuteResult().SetInnerExecption("端口已关闭");
    
            if (client == null)
                return new CommonExecuteResult().SetInnerExecption("端口已关闭");
            bool SendSuccess = false;
            Exception exception=null;
            try
            {
                var stram = GetInputStream(client);
                stram.Write(Content, 0, count);
                stram.Flush();
                SendSuccess = true;
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            if (!SendSuccess)
            {
                if (!IsShutDown())
                {
                    DoAfterConnectError(exception);
                }
                return new CommonExecuteResult(exception);
            }
            else
            {
                return CommonExecuteResult.Success;
            }
        }
        protected void DoAfterConnectError(Exception ex)
        {
            risMsgBroadCast(ex.Message, true);
        }
        /// <summary>
        /// 是否已关停
        /// </summary>
        /// <returns></returns>
        protected abstract bool IsShutDown();
        /// <summary>
        /// 获取输处流
        /// </summary>
        /// <param name="client"></param>
        protected abstract Stream GetOutputStream(C client);
        /// <summary>
        /// 获取输入流
        /// </summary>
        protected abstract Stream GetInputStream(C client);

        /// <summary>
        /// 客户端是否已连接
        /// </summary>
        /// <returns></returns>
        protected abstract bool IsClientConnected(C client);
        /// <summary>
        /// 获取并连接客户端
        /// </summary>
        /// <returns></returns>
        protected abstract C GetClient();
        /// <summary>
        /// 停止客户端
        /// </summary>
        protected abstract void ClientStop(C client);
    }
}
