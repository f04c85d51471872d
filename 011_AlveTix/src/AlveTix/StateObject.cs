namespace AlveTix
{
    using System.Net.Sockets;

    /// <summary>
    /// Tcp协议中处理数据的对象
    /// </summary>
    public class StateObject
    {
        /// <summary>
        /// 缓存大小
        /// </summary>
        public const int BufferSize = 2 * 1024;
        /// <summary>
        /// 连接标识
        /// </summary>
        public TcpClient TcpClient { get; set; } = null;
        /// <summary>
        /// 数据存储缓存区
        /// </summary>
        public byte[] buffer = new byte[BufferSize];
    }
    /// <summary>
    /// 处理蓝牙数据的对象
    /// </summary>
    /// <typeparam name="T">传入INetClient对象的类型</typeparam>
    public class StateObjectBluetooth<T> where T : class
    {
        /// <summary>
        /// 缓存大小
        /// </summary>
        public const int BufferSize = 1024 * 10;
        /// <summary>
        /// 连接标识
        /// </summary>
        public T workSocket = null;
        /// <summary>
        /// 数据存储缓存区
        /// </summary>
        public byte[] buffer = new byte[BufferSize];
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="Client"></param>
        public StateObjectBluetooth(T Client)
        {
            this.workSocket = Client;
        }
    }
}
