/*
 * Defines the message keys used by these servers, and in the static constructor registers Chinese
 * display text for each key with FormatHelper. Each key string equals its constant's name, and the
 * GetWord and GetFormatString calls elsewhere pass these keys. Reads of const fields are inlined
 * and do not run the static constructor. It runs only when a non-const static member is first
 * touched, and that has to happen before the texts are looked up.
 */
using AlveTix.PylComunication;

namespace TcpSocket
{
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
        /// The only non-const member, so touching it is one way to make the registrations below
        /// run.
        /// </summary>
        public static string Initial = "";


        public const string ErrorHappendAt = "ErrorHappendAt";
        public const string HaveConnectSever = "HaveConnectSever";
        public const string ConnnectBreakToSever = "ConnnectBreakToSever";



        /// <summary>
        /// Keys holding {0} or {1} are format templates for GetFormatString. For example,
        /// RemoteClientOnLineFormat receives the client's InterfaceInfo, and
        /// NotClientConnectAndReStartListen receives the current time formatted as year/month/day
        /// hour:minute:second.
        /// </summary>
        static TCPCONST()
        {
            QuariLor.FormatHelper.AddFormat(ConnnectBreakToSever, "与服务器连接已断开");
            QuariLor.FormatHelper.AddFormat(ClientBreakTipsFormat, "断开连接服务器{0}，网络已断开。{1}");
            QuariLor.FormatHelper.AddFormat(ClientSuccessTipsFormat, "已连接服务器{0}，网络已连接。{1}");
            QuariLor.FormatHelper.AddFormat(NotReceiveDataFromSeverForAWhileTipsFormat, "与服务器一段时间没有数据交互 {0}");
            QuariLor.FormatHelper.AddFormat(WillTryReconnectSever, "将重新尝试连接服务器");
            QuariLor.FormatHelper.AddFormat(UnConnectSever, "未连接到服务器");
            QuariLor.FormatHelper.AddFormat(HaveConnectSever, "已连接到服务器");

            QuariLor.FormatHelper.AddFormat(RemoteClientOnLineFormat, "远程客户端{0}上线，网络已连接。");
            QuariLor.FormatHelper.AddFormat(PortHaveClosed, "端口已关闭");
            QuariLor.FormatHelper.AddFormat(WaitForClient, "等待客户端");
            QuariLor.FormatHelper.AddFormat(NotClientConnectAndReStartListen, "一段时间后没有等到客户端，将重启监听。{0}");
            QuariLor.FormatHelper.AddFormat(ConnectedClientCountFormat, "已连接客户端数：{0}");
            QuariLor.FormatHelper.AddFormat(ConnectedObjectHaveNotRelease, "已连接的对象还没释放");
            QuariLor.FormatHelper.AddFormat(OnLine, "上线");
            QuariLor.FormatHelper.AddFormat(OffLine, "下线");
            QuariLor.FormatHelper.AddFormat(ClientHaveBreaked, "客户端已断开");
            QuariLor.FormatHelper.AddFormat(ErrorHappendAt, "错误发生在");
            QuariLor.FormatHelper.AddFormat(TheseClienNoDataReceiveAndBreak, "以上客户端一段时间没有数据交互，断开连接");
        }
    }
}
