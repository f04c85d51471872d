/*
 * Wraps one TcpClient, either a connection accepted by the server or one this class opens itself,
 * and turns incoming bytes into UnBufferedReceiveDataEvent calls while sending synchronously.
 * Receiving runs in one of two modes chosen at construction. One is a chain of BeginRead
 * callbacks. The other is a worker, a dedicated thread or a pool item, that posts one BeginRead at
 * a time and waits on a ManualResetEvent until its callback finishes. The volatile CanReadAndWrite
 * flag records whether the last operation worked. Failed reads, failed writes and zero-byte reads
 * lead to Dispose, which runs once and raises ClientInvalidEvent last.
 */
using AlveTix.GalrerenComunication.Tcp;
using QuariLor;
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AlveTix.GalrerenComunication
{
    /// <summary>
    /// 多客户端服务端的每一个连接客户端，也可以做客户端
    /// </summary>
    public sealed class MyTcpClient
    {
        #region 开放属性

        /// <summary>
        /// 客户端Tcp通讯，每一个连接服务端的客户端
        /// </summary>
        private TcpClient TcpClient;
        /// <summary>
        /// 远程设备ip地址
        /// </summary>
        public readonly long LIp;
        /// <summary>
        /// 标识是否收发状态正常，true收发正常，很大概率上这个属性能够反应出Tcp通讯状态。
        /// </summary>
        private volatile bool CanReadAndWrite;

        /// <summary>
        /// 如果是接受的新的客户端，则注册此事件用于长时间没通讯时释放客户端。
        /// </summary>
        public event Action<MyTcpClient> ClientInvalidEvent;
        /// <summary>
        /// 尝试接受数据事件
        /// </summary>
        public event Action<byte[], int, MyTcpClient> UnBufferedReceiveDataEvent;

        /// <summary>
        /// 日志区
        /// </summary>
        public Action<string, MyTcpClient, bool> MsgBroadCast { get; set; }

        /// <summary>
        /// 远端设备接口信息：ip:port的方式
        /// </summary>
        public string InterfaceInfo { get; set; }

        /// <summary>
        /// 远端设备ip地址
        /// </summary>
        public string Ip { get; private set; }
        /// <summary>
        /// 远端设备端口号
        /// </summary>
        public int Port { get; private set; }
        /// <summary>
        /// 客户端最近一次收到数据时间
        /// </summary>
        public DateTime LastReceiveDataTime { get; private set; }

        /// <summary>
        /// 是否已经释放
        /// </summary>
        public bool HaveDisposed => thisDisposed;

        #region TcpClient通讯

        /// <summary>
        /// Every socket error routed here ends the client: the message varies only with the error
        /// code, and Dispose always follows.
        /// </summary>
        private void doAfterGetSocketException(SocketException sex, string tip = "")
        {
            switch (sex.ErrorCode)
            {
                case (int)SocketError.ConnectionRefused:
                    MsgBroadCast?.Invoke(string.Format("{0}代号：{1}。原因通常是服务器没有监听端口。{2}", sex.Message, sex.SocketErrorCode, tip), this, true);
                    break;
                case (int)SocketError.ConnectionAborted:
                    MsgBroadCast?.Invoke(string.Format("{0}代号：{1}。原因通常是服务器中途主动断开。{2}", sex.Message, sex.SocketErrorCode, tip), this, true);
                    break;
                case (int)SocketError.Shutdown:
                    MsgBroadCast?.Invoke(string.Format("{0}代号：{1}。原因通常是服务器中途关闭端口。{2}", sex.Message, sex.SocketErrorCode, tip), this, true);
                    break;
                default:
                    MsgBroadCast?.Invoke(string.Format("{0}代号：{1}。未标明原因。{2}", sex.Message, sex.SocketErrorCode, tip), this, true);
                    break;
            }
            Dispose();
        }
        #endregion

        #endregion

        #region 私有属性

        #region 邮寄接受字符串参数

        /// <summary>
        /// 是否已经释放此客户端
        /// </summary>
        private bool thisDisposed { get; set; } = false;

        #endregion

        #region 异步接收状态对象方式，用于监控异步接口接受到的数据

        /// <summary>
        /// 线程锁
        /// </summary>
        private object disposeKey { get; set; } = new object();

        /// <summary>
        /// 邮寄回调方法
        /// </summary>
        private readonly StateObject AsyncState = new StateObject();

        /// <summary>
        /// 读取数据的暂存数组
        /// </summary>
        private readonly byte[] buffer = new byte[1024];

        /// <summary>
        /// 是否使用IO线程接收消息
        /// </summary>
        private readonly bool IsUseIOThread = false;

        /// <summary>
        /// 是否使用线程池接收消息
        /// </summary>
        private readonly bool IsUseThreadPool = true;

        /// <summary>
        /// 魔板阻塞进程
        /// </summary>
        private ManualResetEvent manual = new System.Threading.ManualResetEvent(true);

        #endregion

        #endregion

        #region 构造方法

        public MyTcpClient(System.Net.Sockets.TcpClient TcpClient, bool useIOThread,bool useThreadPool)
        {
            IsUseIOThread = useIOThread;
            IsUseThreadPool = useThreadPool;
            this.TcpClient = TcpClient;
            // RemoteEndPoint is read from the socket, so the TcpClient passed in must already be
            // connected.
            this.InterfaceInfo = TcpClient.Client.RemoteEndPoint.ToString();
            // Address and port are taken from the endpoint itself, so this works for both IPv4 and
            // IPv6 endpoints.
            System.Net.IPEndPoint endPoint = (System.Net.IPEndPoint)TcpClient.Client.RemoteEndPoint;
            this.Ip = endPoint.Address.ToString();
            this.LIp = AddressToId(endPoint.Address);
            this.Port = endPoint.Port;
        }

        /// <summary>
        /// 由地址字节生成数字标识
        /// </summary>
        private static long AddressToId(System.Net.IPAddress address)
        {
            ulong id = 0;
            foreach (byte b in address.GetAddressBytes())
            {
                id = ((id << 8) | (id >> 56)) ^ b;
            }
            // unchecked reinterprets the bits, so an IPv6 id with the top bit set comes out
            // negative.
            return unchecked((long)id);
        }

        /// <summary>
        /// 从接听线程开始收发数据
        /// </summary>
        public BeginReadResult NewClientBeginRead()
        {
            // Stamping the time here starts the idle clock at connection, so a client that never
            // sends is timed out one period after it was accepted.
            LastReceiveDataTime = DateTime.Now;
            BeginReadResult ready = newClientBeginRead();
            // In the thread modes this is true as soon as the worker is queued, before any read
            // has been posted.
            this.CanReadAndWrite = ready.IsSuccess;
            return ready;
        }

        #endregion

        #region 开放功能函数 WriteBytes(发送文本、发送字节)、Dispose释放资源

        /// <summary>
        /// One shared failure result is returned to every caller after disposal, so a change made
        /// by one caller would be seen by all.
        /// </summary>
        private static CommonExecuteResult isDisposeRes = new CommonExecuteResult(new Exception("接口已关闭"));

        /// <summary>
        /// 发送字符串
        /// </summary>
        /// <param name="Input"></param>
        /// <returns></returns>
        public QuariLor.CommonExecuteResult WriteLine(string Input)
        {
            if (HaveDisposed) return isDisposeRes;
            // Input.Length counts UTF-16 characters; the two extra bytes are room for the line
            // end.
            var buf = this.CMDSenderBytesPool.GetBuffer(Input.Length + 2);//字符加上行尾两字节
            var count = Encoding.UTF8.GetBytes(Input, 0, Input.Length, buf, 0);//取得字节长度
            // The line end is added only when more than two bytes remain free after the text; if
            // the pool hands out a 1024-byte buffer, "AB" fills two bytes and the line end raises
            // the count to 4.
            if (count < (buf.Length - 2))
            {
                buf[count++] = 13;
                buf[count++] = 10;
            }
            var res = WriteBytes(buf, count);
            // The buffer goes back to the pool only after WriteBytes returns, by which time the
            // synchronous write has completed.
            this.CMDSenderBytesPool.ReturnBuf(buf);
            return res;
        }
        private CMDSenderBytesPool CMDSenderBytesPool = new CMDSenderBytesPool(1024, 5);

        /// <summary>
        /// 当前通讯是否跑通的
        /// </summary>
        /// <returns></returns>
        public bool IsClientAvailable()
        {
            if (TcpClient == null) return false;
            Socket s = TcpClient.Client;
            bool blockingState = s.Blocking;
            try
            {
                byte[] tmp = new byte[1];
                // A zero-byte non-blocking send makes the socket refresh Connected without
                // waiting; a WouldBlock error only means the send could not complete at once.
                s.Blocking = false;
                s.Send(tmp, 0, SocketFlags.None);
                Console.WriteLine("Connected!");
            }
            catch (SocketException e)
            {
                if (e.NativeErrorCode.Equals((int)SocketError.WouldBlock))
                    Console.WriteLine("Still Connected, but the Send would block");
                else
                {
                    Console.WriteLine("Disconnected: error code {0}!", e.NativeErrorCode);
                }
            }
            finally
            {
                // The blocking mode is restored whatever the probe did.
                s.Blocking = blockingState;
            }
            // The result is Connected as refreshed by the probe; a null TcpClient, as after
            // Dispose, already returned false above.
            return s.Connected;
        }

        public void ShutDown(SocketShutdown SocketShutdown)
        {
            try
            {
                if (TcpClient is object)
                {
                    // Shuts down one or both directions without closing; errors are reported
                    // rather than thrown, and the client is not disposed.
                    TcpClient.Client.Shutdown(SocketShutdown);
                }
            }
            catch (Exception ex)
            {
                MsgBroadCast?.Invoke(ex.Message, this, true);
            }
        }

        /// <summary>
        /// 发送字节
        /// </summary>
        /// <param name="Content"></param>
        /// <returns></returns>
        public CommonExecuteResult WriteBytes(byte[] Content, int count)
        {
            if (thisDisposed) return new QuariLor.CommonExecuteResult().SetInnerExecption("端口已关闭");
            // A write is refused once any earlier read or write has cleared the flag, even before
            // Dispose has run.
            if (!CanReadAndWrite) return new QuariLor.CommonExecuteResult().SetInnerExecption("端口已关闭");
            Exception ex = null;
            // ex stays null when the socket is not connected, so the returned result then carries
            // no exception.
            if (TcpClient is object && TcpClient.Connected)
            {
                try
                {
                    NetworkStream networkstream = TcpClient.GetStream();
                    networkstream.Write(Content, 0, count);
                    networkstream.Flush();
                    CanReadAndWrite = true;
                }
                catch (Exception e)
                {
                    ex = e;
                    CanReadAndWrite = false;
                    MsgBroadCast?.Invoke(e.Message, this, true);
                }
            }
            else
            {
                CanReadAndWrite = false;
            }
            if (CanReadAndWrite)
                return CommonExecuteResult.Success;
            else
            {
                if (!this.thisDisposed)
                {
                    // Any failed write disposes the whole client, which also ends its receive
                    // loop.
                    Dispose();
                }
                return new CommonExecuteResult(ex);
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public bool Dispose()
        {
            // With TryEnter, a call that finds another thread disposing returns false at once;
            // only the call that performs the teardown returns true.
            if (!Monitor.TryEnter(disposeKey)) return false;
            if (thisDisposed)
            {
                Monitor.Exit(disposeKey);
                return false;
            }
            thisDisposed = true;

            // The event is set first so that a worker blocked in threadReceive2 wakes, sees
            // thisDisposed and leaves its loop.
            manual.Set();

            if (receiveThread is object)
            {
                try
                {
                    // Only a dedicated receive thread is stored here; pool workers are never
                    // aborted and exit through the disposed checks instead.
                    receiveThread.Abort();
                }
                catch { }
            }
            try
            {
                manual.Dispose();
            }
            catch { }
            receiveThread = null;
            // manual becomes null, which ReceiveCallback2 checks before signalling.
            manual = null;
            this.thisDisposed = true;
            //标识数据通讯不正常
            this.CanReadAndWrite = false;
            //防止引发任何非预期事件
            this.UnBufferedReceiveDataEvent = null;
            //释放网络客户端
            CloseAndDisposeTcpClient(TcpClient);
            // Later calls see a null TcpClient, so TcpClientConnectServer and IsClientAvailable
            // return false.
            TcpClient = null;
            this.MsgBroadCast = null;
            // ClientInvalidEvent fires last, after the socket is closed and while the lock is
            // still held; a handler that calls Dispose again on this thread re-enters the lock and
            // gets false.
            ClientInvalidEvent?.Invoke(this);
            ClientInvalidEvent = null;
            Monitor.Exit(disposeKey);
            return true;
        }


        /// <summary>
        /// 关闭并释放TcpClient
        /// </summary>
        /// <param name="TcpClient"></param>
        public static void CloseAndDisposeTcpClient(TcpClient TcpClient)
        {
            if (TcpClient == null) return;
            try
            {
                // The stream, the socket and the TcpClient are each closed in a separate try, so a
                // failing step, such as GetStream on an unconnected client, does not stop the
                // rest.
                TcpClient.GetStream().Close();
            }
            catch
            {
            }
            try
            {
                TcpClient.Client.Shutdown(SocketShutdown.Both);
            }
            catch
            {
            }
            try
            {
                TcpClient.Client.Close();
            }
            catch
            {
            }
            try
            {
                TcpClient.Client.Dispose();
            }
            catch
            {
            }
            try
            {
                TcpClient.Close();
            }
            catch
            {
            }
        }

        #endregion

        #region TcpClient通讯

        /// <summary>
        /// 客户端客户端连接服务端
        /// </summary>
        /// <returns></returns>
        private bool TcpClientConnectServer()
        {
            if (TcpClient is null) return false;
            if (HaveDisposed) return false;
            bool haveConnected = false;
            try
            {
                // A client that is already connected counts as success without reconnecting.
                if (!TcpClient.Connected)
                {
                    // Connect blocks the calling thread until the connection succeeds or fails.
                    TcpClient.Connect(Ip, Port);
                }
                haveConnected = true;
            }
            catch (SocketException ex)
            {
                // The listed common failures return false without a message; only other socket
                // errors are broadcast.
                switch (ex.ErrorCode)
                {
                    case (int)SocketError.InvalidArgument:
                        {
                            break;
                        }
                    case (int)SocketError.NetworkUnreachable:
                        {
                            break;
                        }
                    case (int)SocketError.TimedOut:
                        {
                            break;
                        }
                    case (int)SocketError.ConnectionRefused:
                        {
                            break;
                        }
                    case (int)SocketError.HostUnreachable:
                        {
                            break;
                        }
                    default:
                        {
                            MsgBroadCast?.Invoke(ex.Message + "OnConnectServer，" + ex.ErrorCode, this, true);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                MsgBroadCast?.Invoke(ex.Message + "OnConnectServer", this, true);
            }
            return haveConnected;
        }

        /// <summary>
        /// 读取数据
        /// </summary>
        public int Read(byte[] buffer, int offset, int bufferSize)
        {
            try
            {
                // Returns the bytes read, 0 when the peer has closed, or -1 on failure; only the
                // SocketException path also disposes the client.
                int count = TcpClient.GetStream().Read(buffer, offset, bufferSize);
                CanReadAndWrite = true;
                return count;
            }
            catch (SocketException ex)
            {
                CanReadAndWrite = false;
                doAfterGetSocketException(ex, "OnTryRead");
                return -1;
            }
            catch (ObjectDisposedException ex)
            {
                CanReadAndWrite = false;
                MsgBroadCast?.Invoke("本地客户端主动断开。" + ex.Message, this, true);
                return -1;
            }
            catch (Exception ex)
            {
                CanReadAndWrite = false;
                MsgBroadCast?.Invoke(ex.Message, this, true);
                return -1;
            }
        }

        /// <summary>
        /// 异步开始接受数据
        /// </summary>
        private bool TcpClientBeginReceive()
        {
            // AsyncState carries the client to the callback, and its buffer is reused for every
            // read of this instance.
            AsyncState.TcpClient = TcpClient;
            try
            {
                TcpClient.GetStream().BeginRead(AsyncState.buffer, 0, StateObject.BufferSize, new AsyncCallback(ReceiveCallback), AsyncState);
                CanReadAndWrite = true;
            }
            catch (SocketException ex)
            {
                CanReadAndWrite = false;
                doAfterGetSocketException(ex, "OnBeginRead");
            }
            catch (Exception ex)
            {
                CanReadAndWrite = false;
                MsgBroadCast?.Invoke(ex.Message + "OnBeginRead", this, true);
            }
            return CanReadAndWrite;
        }

        /// <summary>
        /// 异步接受数据的回调
        /// </summary>
        /// <param name="ar"></param>
        private void ReceiveCallback(IAsyncResult ar)
        {
            // If the client was disposed while a read was pending, the callback returns here
            // without ending the read.
            if (thisDisposed) return;
            StateObject state = (StateObject)ar.AsyncState;   //获得邮寄状态
            TcpClient remoteClient = state.TcpClient;         //获得客户端
            // TryRead returns -1 on failure and 0 when the peer has closed; both stop the loop.
            int bytesRead = TryRead(ar, remoteClient);         //获得已经接受的字节数
            if (!CanReadAndWrite || bytesRead == 0)      //如果设备失去活动状态
            {
                if (!thisDisposed)
                {
                    Dispose();
                }
                return;
            }
            if (bytesRead > 0)
            {
                LastReceiveDataTime = DateTime.Now;
                if (HaveDisposed) return;
                // Handlers get the shared state buffer and the byte count; LoopReceive clears and
                // refills that buffer after they return, so they must copy the data first.
                UnBufferedReceiveDataEvent?.Invoke(state.buffer, bytesRead, this);
            }
            // The next read is posted only after the handler has run, so at most one read is
            // outstanding and events for one client never overlap.
            LoopReceive(state, remoteClient);
        }

        /// <summary>
        /// 监察收发状态
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        private int TryRead(IAsyncResult ar, TcpClient client)
        {
            int bytesRead = -1;
            // A missing or disconnected client yields -1 without calling EndRead.
            if (client == null || !client.Connected)
            {
                CanReadAndWrite = false;
                return bytesRead;
            }
            try
            {
                bytesRead = client.GetStream().EndRead(ar);
                CanReadAndWrite = true;
            }
            catch (SocketException ex)
            {
                CanReadAndWrite = false;
                // A SocketException also disposes the client through doAfterGetSocketException;
                // the other failures only clear the flag and leave disposal to ReceiveCallback.
                doAfterGetSocketException(ex, "OnTryRead");
            }
            catch (ObjectDisposedException ex)
            {
                CanReadAndWrite = false;
                MsgBroadCast?.Invoke("本地客户端主动断开。" + ex.Message, this, true);
            }
            catch (Exception ex)
            {
                CanReadAndWrite = false;
                MsgBroadCast?.Invoke(ex.Message, this, true);
            }
            return bytesRead;
        }

        /// <summary>
        /// 循环接受数据
        /// </summary>
        /// <param name="state"></param>
        /// <param name="client"></param>
        private void LoopReceive(StateObject state, TcpClient client)
        {
            if (thisDisposed) return;
            // Zeroing the whole buffer means bytes beyond the last read's count are 0 rather than
            // stale data.
            for (int i = 0; i < state.buffer.Length; i++) { state.buffer[i] = 0; }
            if (client is object && client.Connected)
            {
                try
                {
                    // Passing the same state object chains the reads: each completion reaches
                    // ReceiveCallback, which comes back here.
                    client.GetStream().BeginRead(state.buffer, 0, StateObject.BufferSize, new AsyncCallback(ReceiveCallback), state);
                    CanReadAndWrite = true;
                }
                catch (SocketException ex)
                {
                    CanReadAndWrite = false;
                    doAfterGetSocketException(ex, "OnLoopRead");
                }
                catch (Exception e)
                {
                    CanReadAndWrite = false;
                    MsgBroadCast?.Invoke(e.Message, this, true);
                }
            }
            else
            {
                CanReadAndWrite = false;
            }
            // Any failure to post the next read ends the client.
            if (!CanReadAndWrite) { Dispose(); }
        }
        #endregion
        #region ServerClient的TcpClient方法重载

        /// <summary>
        /// 实例化客户端，做客户端使用
        /// </summary>
        public MyTcpClient(string ip, int port, bool useIOThread)
        {
            // Client mode leaves IsUseThreadPool at its initial true, so a client created here
            // that does not use the IO-thread mode always receives on the thread pool.
            IsUseIOThread = useIOThread;
            Ip = ip;
            // The IP text is turned into a number by removing the dots, which has collision and
            // IPv6 limits.
            LIp = Convert.ToInt64(Ip.Replace(".", string.Empty));
            Port = port;
            InterfaceInfo = ip + ":" + port.ToString();
            this.LastReceiveDataTime = DateTime.Now;
            // The socket is created unconnected; ConnectServer connects it later.
            TcpClient = new TcpClient();
        }
        /// <summary>
        /// 自建客户端连接服务端
        /// </summary>
        /// <returns></returns>
        public ConnectSeverResult ConnectServer()
        {
            // A disposed client returns the default result, with IsSuccess false.
            ConnectSeverResult result = new ConnectSeverResult();
            if (HaveDisposed)
                return result;
            //客户端连接服务端
            result.IsSuccess = TcpClientConnectServer();
            if (!result.IsSuccess) { return result; }
            //启动通讯线程
            BeginReadResult readResult = newClientBeginRead();
            result.IsSuccess = readResult.IsSuccess;
            result.IsThreadStartException = readResult.IsThreadStartException;
            return result;
        }
        /// <summary>
        /// IsSuccess is true only when both the connect and the start of receiving worked.
        /// </summary>
        public class ConnectSeverResult
        {
            public bool IsSuccess { get; set; }
            /// <summary>
            /// 为true时必须立即释放客户端然后执行一次GC.Collect方法释放一下内存
            /// </summary>
            public bool IsThreadStartException { get; set; }
        }
        public class BeginReadResult
        {
            public bool IsSuccess { get; set; }
            /// <summary>
            /// 为true时必须立即释放客户端然后执行一次GC.Collect方法释放一下内存
            /// </summary>
            public bool IsThreadStartException { get; set; }
        }
        private BeginReadResult newClientBeginRead()
        {
            BeginReadResult beginReadResult = new BeginReadResult();
            // Without the IO-thread option the receive loop runs on its own thread (or the
            // thread pool) instead.
            if (IsUseIOThread)
            {
                // In IO-thread mode, a failed first read disposes the client at once.
                beginReadResult.IsSuccess = TcpClientBeginReceive();
                if (!beginReadResult.IsSuccess) Dispose();
                CanReadAndWrite = beginReadResult.IsSuccess;
            }
            else
            {
                CanReadAndWrite = true;
                // StartReceiveThread either returns true or throws, so in this mode IsSuccess is
                // true and IsThreadStartException stays false.
                beginReadResult.IsSuccess = StartReceiveThread();
            }
            return beginReadResult;
        }
        /// <summary>
        /// 接受数据的线程
        /// </summary>
        private Thread receiveThread { get; set; }
        private bool StartReceiveThread()
        {
            if (IsUseThreadPool)
            {
                // The pool item is not stored, so Dispose cannot abort it; it ends through the
                // HaveDisposed checks in threadReceive2.
                ThreadPool.QueueUserWorkItem((o) =>
                {
                    threadReceive2();
                });
            }
            else
            {
                receiveThread = new Thread(threadReceive2);
                // As a background thread it does not keep the process alive.
                receiveThread.IsBackground = true;
                receiveThread.Start();
            }
            return true;
        }

        /// <summary>
        /// 线程语句块，循环接收数据
        /// </summary>
        private void threadReceive()
        {
            // This loop polls every 100 ms and reads only when DataAvailable is true, so Read does
            // not block; it stops as soon as the client is disposed or CanReadAndWrite is cleared.
            while (!HaveDisposed && CanReadAndWrite)
            {
                Thread.Sleep(100);
                int count = 0;
                bool haveReadCount = false;
                try
                {
                    NetworkStream networkstream = TcpClient.GetStream();
                    if (networkstream.DataAvailable)
                    {
                        count = networkstream.Read(this.buffer, 0, this.buffer.Length);
                    }
                    haveReadCount = true;
                }
                catch (SocketException ex)
                {
                    CanReadAndWrite = false;
                    MsgBroadCast?.Invoke(ex.Message + "threadReceive", this, true);
                    doAfterGetSocketException(ex, "threadReceive");
                    return;
                }
                catch (Exception ex)
                {
                    CanReadAndWrite = false;
                    MsgBroadCast?.Invoke(ex.Message + "threadReceive", this, true);
                    Dispose();
                    return;
                }
                if (haveReadCount && count > 0)
                {
                    UnBufferedReceiveDataEvent?.Invoke(this.buffer, count, this);
                    LastReceiveDataTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// 线程语句块，循环接收数据
        /// </summary>
        private void threadReceive2()
        {
            while (!HaveDisposed)
            {
                // manual starts signalled, so the first pass posts a read at once; later passes
                // wait here until ReceiveCallback2 has handled the previous read.
                manual.WaitOne();
                if (HaveDisposed)
                {
                    return;
                }
                AsyncState.TcpClient = TcpClient;
                try
                {
                    var networkstream = TcpClient.GetStream();
                    // Reset before the read is posted, so a read that completes at once (its
                    // callback setting the event) still lets the loop post the next one.
                    if (!HaveDisposed)
                        manual.Reset();
                    // Only one read is outstanding at a time, and every read goes into
                    // AsyncState.buffer while this worker waits in WaitOne.
                    TcpClient.GetStream().BeginRead(AsyncState.buffer, 0, StateObject.BufferSize, new AsyncCallback(ReceiveCallback2), AsyncState);
                }
                catch (SocketException ex)
                {
                    CanReadAndWrite = false;
                    MsgBroadCast?.Invoke(ex.Message + "threadReceive", this, true);
                    doAfterGetSocketException(ex, "threadReceive");
                    return;
                }
                catch (Exception ex)
                {
                    CanReadAndWrite = false;
                    MsgBroadCast?.Invoke(ex.Message + "threadReceive", this, true);
                    Dispose();
                    return;
                }
            }
        }

        /// <summary>
        /// 异步接受数据的回调
        /// </summary>
        /// <param name="ar"></param>
        private void ReceiveCallback2(IAsyncResult ar)
        {
            StateObject state = (StateObject)ar.AsyncState;   //获得邮寄状态
            TcpClient remoteClient = state.TcpClient;         //获得客户端
            int bytesRead = 0;

            try
            {
                // If ending the read fails, the client is disposed; Dispose signals the event, and
                // the worker's HaveDisposed check then ends its loop.
                bytesRead = remoteClient.GetStream().EndRead(ar);
            }
            catch (Exception ex)
            {
                MsgBroadCast?.Invoke(ex.Message + "ReceiveCallback2", this, true);
                Dispose();
                return;
            }

            if (bytesRead > 0)
            {
                // The time is stamped before the handler runs, so the check thread sees this
                // client as active even while a slow handler is still working.
                LastReceiveDataTime = DateTime.Now;
                UnBufferedReceiveDataEvent?.Invoke(state.buffer, bytesRead, this);
            }
            else
            {
                // As in ReceiveCallback, a zero-byte read means the peer has closed.
                Dispose();
                return;
            }
            // manual is null once Dispose has run, so this check avoids signalling an event that
            // has been disposed.
            if (!HaveDisposed && manual != null)
            {
                // Signalling after the handler has returned lets the worker post the next read
                // into the same buffer, so handlers must copy the data before returning.
                manual.Set();
            }
        }
        #endregion
    }
}
