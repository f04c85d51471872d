/*
 * Base for port-style communicators: it keeps display state, text encoding and callback slots, and
 * leaves starting, stopping, reading and byte writing to subclasses. State, InterfaceInfo and
 * LastError each raise PropertyChanged from their own setters. WriteLine appends CRLF, encodes the
 * text and hands it to the subclass WriteBytes, but only after a subclass has set haveStarted.
 * Incoming data passes through risNewBytesReceive, which copies it into a pooled buffer for the
 * NewBytesReceive handler. The ready callback fires at most once per instance.
 */
namespace AlveTix
{
    using AlveTix.GalrerenComunication;
    using QuariLor;
    using System;
    using System.ComponentModel;
    using System.Text;
    using System.Threading.Tasks;

    /// <summary>
    /// 串口状态管理器
    /// </summary>
    public abstract class PortStatusManager : INotifyPropertyChanged, ISendReceiveController
    {
        /// <summary>
        /// 当前Port对象打开的接口信息
        /// </summary>
        public string InterfaceInfo
        {
            get { return interfaceInfo; }
            set
            {
                interfaceInfo = value;
                risPropertyChanged("InterfaceInfo");
            }
        }
        private string interfaceInfo = "<NULL>";//接口信息

        /// <summary>
        /// 当前串口状态
        /// </summary>
        public string State
        {
            get { return state; }
            protected set
            {
                state = value;
                this.risPropertyChanged("State");//不能跟LastError放同一条语句里边
                                                 //否则TMOSComunicationManager里的判断ce.PropertyName == "LastError"就会一直是正确的
            }
        }
        private string state = "等待响应...";//端口状态

        /// <summary>
        /// Only subclasses set this; while it is false, WriteLine refuses to send.
        /// </summary>
        protected bool haveStarted { get; set; }
        /// <summary>
        /// 获取或设置串口编码
        ///<para>返回指令行的编码 </para>
        /// </summary>
        public Encoding Encoding
        {
            get { return encoding; }
            set { encoding = value; }
        }
        /// <summary>
        /// Used only by WriteLine here.
        /// </summary>
        private Encoding encoding = Encoding.UTF8;
        #region 接口实现

        /// <summary>
        /// 端口状态变化
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 属性变化,原来这样的写法才是它的本印，呵呵
        /// </summary>
        /// <param name="prop"></param>
        protected void risPropertyChanged(string prop)
        {
            // Copying the delegate into a local means a handler removed on another thread between
            // the check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(prop));
            }
        }
        /// <summary>
        /// 最近的错误消息
        /// <para>当每次出现错误时，记得触发相关的属性改变信息</para>
        /// </summary>
        public string LastError
        {
            get { return lastError; }
            set { lastError = value; this.risPropertyChanged("LastError"); }//不能跟State放同一条语句里边
        }
        private string lastError;//最近的错误信息

        /// <summary>
        /// 串口对象是否是使用单线程的方式进行收发消息
        /// </summary>
        public virtual bool IsUseIOThread { get; set; } = true;
        /// <summary>
        /// 串口状态
        /// </summary>
        public ReceiverState StateCode { get; protected set; } = ReceiverState.Waitting;

        /// <summary>
        /// 定义CSA完成初始化的事件，当该事件被触发之后，就会启动阻塞等待发送指令的来的线程
        /// </summary>
        public Func<ISendReceiveController, Task> ReadyForConnetInstrEvent { get; set; }
        /// <summary>
        /// 命令开始发送的信号量
        /// </summary>
        private volatile bool haveRisReadyForConnetInstrEvent = false;

        /// <summary>
        /// The flag is set before awaiting and is never cleared, so only the first call reaches the
        /// callback, even while that callback is still running. The callback receives this
        /// instance, not the CSS argument.
        /// </summary>
        protected async Task risReadyForConnetInstrEvent(ISendReceiveController CSS)
        {
            if (haveRisReadyForConnetInstrEvent) { return; }
            haveRisReadyForConnetInstrEvent = true; 
            var callBack = ReadyForConnetInstrEvent;
            if (callBack != null)
            {
                await callBack(this);
            }
        }

        /// <summary>
        /// 从串口端发送字符串
        /// </summary>
        /// <param name="Data">要发送的字符串</param>
        /// <returns>如果完成命令的发送，那么就返回ture,否则就返回false</returns>
        public CommonExecuteResult WriteLine(string Data)
        {
            // Reports failure through the result instead of throwing.
            if (!haveStarted) { return new CommonExecuteResult().SetInnerExecption("端口没有连接"); }

            // With the default UTF-8 encoding, "AB" becomes the four bytes 0x41 0x42 0x0D 0x0A, so
            // count is 4.
            byte[] buffer = Encoding.GetBytes(Data + "\r\n");

            return WriteBytes(buffer, buffer.Length);
        }

        /// <summary>
        /// 发送字节的方法,不推荐调用这个方法
        /// </summary>
        /// <param name="Content"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public abstract CommonExecuteResult WriteBytes(byte[] Content, int count);

        /// <summary>
        /// 清除所有相关事件绑定对象
        /// </summary>
        public virtual void ClearAllEventBinding()
        {
            // Detaches only these two; NewBytesReceive and MsgBroadCast keep their handlers.
            this.PropertyChanged = null;
            this.ReadyForConnetInstrEvent = null;
        }
        #endregion

        
        /// <summary>
        /// 新的字节产生事件，接受数据
        /// </summary>
        public Func<IDataReceiver, byte[], int, Task> NewBytesReceive { get; set; }

        public abstract CommonExecuteResult Start();

        public abstract void Stop();

        public abstract int Read(byte[] buffer, int offset, int bufferSize);

        #region 消息转发
        /// <summary>
        /// 高层应用介入的事件接口
        /// 将收到的消息转发给外部
        /// </summary>
        public Action<string, ICommunicator, bool> MsgBroadCast { get; set; }


        protected async Task risNewBytesReceive(byte[] buffer, int count)
        {
            byte[] cacheBytes;
            // If there is no handler, or the pool cannot supply a buffer for count bytes, the data
            // is dropped with no notice.
            if (NewBytesReceive != null&& BufferPool.TryGet(out cacheBytes, count))
            {
                // The copy lets the subclass reuse its read buffer while the handler runs. The
                // handler must not keep cacheBytes after its task ends, because the buffer then
                // goes back to the pool.
                System.Array.Copy(buffer, cacheBytes, count);
                var call = NewBytesReceive;
                if (call != null)
                {
                    await call(this, cacheBytes, count);
                }
                BufferPool.Restore(cacheBytes);
            }
        }
        protected void risMsgBroadCast(string msg,bool isException) 
        {
            if (MsgBroadCast != null)
            {
                // The message gets four spaces and the local time in the default format appended.
                // The sender passed on is this port object.
                MsgBroadCast(string.Format("{0}    {1}", msg, DateTime.Now), this,isException);
            }
        }
        #endregion
    }
}
