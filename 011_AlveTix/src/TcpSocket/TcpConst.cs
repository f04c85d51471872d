/*
 * Holds the key names used to look up user-facing TCP messages, and registers the template text
 * for each key with `FormatHelper`. Callers pass a key to `FormatHelper.GetWord` or
 * `GetFormatString`, which fill the template's numbered placeholders.
 */
using QuariLor;

namespace TcpSocket
{
    /// <summary>
    /// Each key string equals its constant's name, so a key and its registered template can be
    /// matched by name.
    /// </summary>
    public static class TCPCONST
    {
        public const string ClientBreakTipsFormat = "ClientBreakTipsFormat";
        public const string ClientSuccessTipsFormat = "ClientSuccessTipsFormat";
        public const string NotReceiveDataFromSeverForAWhileTipsFormat = "NotReceiveDataFromSeverForAWhileTipsFormat";
        public const string WillTryReconnectSever = "WillTryReconnectSever";
        public const string UnConnectSever = "UnConnectSever";
        public const string RemoteClientOnLineFormat = "RemoteClientOnLineFormat";
        public const string PortHaveClosed = "PortHaveClosed";
        public const string WaitForClient = "WaitForClient";
        public const string NotClientConnectAndReStartListen = "NotClientConnectAndReStartListen";
        public const string ConnectedClientCountFormat = "ConnectedClientCountFormat";
        public const string ConnectedObjectHaveNotRelease = "ConnectedObjectHaveNotRelease";
        public const string OnLine = "OnLine";
        public const string OffLine = "OffLine";
        public const string ClientHaveBreaked = "ClientHaveBreaked";
        public const string TheseClienNoDataReceiveAndBreak = "TheseClienNoDataReceiveAndBreak";
        /// <summary>
        /// The only non-const member. Since const reads are compiled in as literals, reading a key
        /// constant does not run the static constructor; accessing `Initial` or another non-const
        /// static does.
        /// </summary>
        public static string Initial = "";
        public const string ErrorHappendAt = "ErrorHappendAt";
        public const string HaveConnectSever = "HaveConnectSever";
        public const string ConnnectBreakToSever="ConnnectBreakToSever";
        /// <summary>
        /// Each template's placeholders match the arguments its callers pass. For example,
        /// `ClientBreakTipsFormat` uses {0} for the "ip:port" text and {1} for the timestamp.
        /// `ConnectedClientCountFormat` takes a single count, so a count of 3 fills {0} with "3".
        /// </summary>
        static TCPCONST()
        {
            FormatHelper.AddFormat(ConnnectBreakToSever,"与服务器连接已断开");
            FormatHelper.AddFormat(ClientBreakTipsFormat, "断开连接服务器{0}，网络已断开。{1}");
            FormatHelper.AddFormat(ClientSuccessTipsFormat, "已连接服务器{0}，网络已连接。{1}");
            FormatHelper.AddFormat(NotReceiveDataFromSeverForAWhileTipsFormat, "与服务器一段时间没有数据交互 {0}");
            FormatHelper.AddFormat(WillTryReconnectSever, "将重新尝试连接服务器");
            FormatHelper.AddFormat(UnConnectSever, "未连接到服务器");
            FormatHelper.AddFormat(HaveConnectSever, "已连接到服务器");
            FormatHelper.AddFormat(RemoteClientOnLineFormat, "远程客户端{0}上线，网络已连接。");
            FormatHelper.AddFormat(PortHaveClosed, "端口已关闭");
            FormatHelper.AddFormat(WaitForClient, "等待客户端");
            FormatHelper.AddFormat(NotClientConnectAndReStartListen, "一段时间后没有等到客户端，将重启监听。{0}");
            FormatHelper.AddFormat(ConnectedClientCountFormat, "已连接客户端数：{0}");
            FormatHelper.AddFormat(ConnectedObjectHaveNotRelease, "已连接的对象还没释放");
            FormatHelper.AddFormat(OnLine, "上线");
            FormatHelper.AddFormat(OffLine, "下线");
            FormatHelper.AddFormat(ClientHaveBreaked, "客户端已断开");
            FormatHelper.AddFormat(ErrorHappendAt, "错误发生在");
            FormatHelper.AddFormat(TheseClienNoDataReceiveAndBreak, "以上客户端一段时间没有数据交互，断开连接");
        }
    }
}
