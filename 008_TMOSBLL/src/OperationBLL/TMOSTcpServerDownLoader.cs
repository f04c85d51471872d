/*
 * Receives measurement data as a TCP server. It listens on the configured local IP and port,
 * passes each connected client's raw bytes to the base class's HandleNewBytes, and WriteBytes
 * sends data to every client. Running servers are kept in a static list that one shared timer
 * watches, restarting listening on servers that have been idle.
 */
using QuariLor;
using AlveTix;
using AlveTix.GalrerenComunication;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TcpSocket;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    public class TMOSTcpServerDownLoader : BaseTMOSTcpDownLoader, IAutoDownLoadFromPlatForm, IBasePlatFrom
    {
        public TMOSTcpServerDownLoader() : base()
        {
            PlatformName = NAME;
            IsEnableSelectFormat = true;
            DefaultOrglDFormat = "Foshan-leica-TM30/TM50";
            IsNeedInputHost = false;
            IsNeedUrl = false;
            IsNeedUserData = false;
            IsNeedUserNameAndPsw = false;
            IsNeedLocalIp = true;
        }

        /// <summary>
        /// Shows the local endpoint; for example, port 9000 gives text ending in :9000.
        /// </summary>
        public string GetDescription(IDownLoadPlatformSettting PlatformInfo)
        {
            return $"本地{PlatformInfo.LocalIp}:{PlatformInfo.LocalPort}";
        }

        public const string NAME = "TCP服务端数据接收器";
        MyAsyncTcpSocketServer tcpServer;
        static object serverLocker = new object();
        static List<TMOSTcpServerDownLoader> Servers { get; } = new List<TMOSTcpServerDownLoader>();
        [Description("端口监视器，负责监视端口是否长时间没有客户端；统计软件运行时间")]
        public static System.Timers.Timer PortMonitorTimer;
        /// <summary>
        /// Starts at MinValue, so a server that never had a client already counts as idle for over
        /// 60 s at the first check.
        /// </summary>
        DateTime LastAccpetClientTime = DateTime.MinValue;
        /// <summary>
        /// Connected client count, raised on accept and lowered on removal; the monitor treats 0 as
        /// idle.
        /// </summary>
        int ClientCount = 0;
        public override CommonExecuteResult StartDownLoad()
        {
            // The parser is looked up by name among the plugin parsers loaded by
            // SetDownLoadPlatformInfoBLL; with no match, no server is started.
            DownLoadDataParser = SetDownLoadPlatformInfoBLL.DOWNLOADPARSEIES.FirstOrDefault(t => t.Name == OrglDFormat);

            if (DownLoadDataParser == null)
            {
                return new CommonExecuteResult(new Exception("没有找到" + OrglDFormat + "格式"));
            }

            tcpServer = new MyAsyncTcpSocketServer(this.LocalIp, this.LocalPort, false);
            // Each new client has its received bytes routed to HandleBytes, and its arrival
            // refreshes the last accept time.
            tcpServer.AcceptNewClientEvent = (s, client) =>
            {
                OnMsgBroadCast?.Invoke(this, client.InterfaceInfo + "上线");
                client.UnBufferedReceiveDataEvent = this.HandleBytes;
                LastAccpetClientTime = DateTime.Now;
                ClientCount++;
                return Task.CompletedTask;
            };
            tcpServer.ClientRemoveEvent = (s, client) =>
            {
                client.UnBufferedReceiveDataEvent = null;
                ClientCount--;
                return Task.CompletedTask;
            };


            var startResult = tcpServer.Start();
            if (startResult.IsSuccess)
            {
                // Stopping and restarting the timer around the add restarts its 60 s countdown and
                // makes sure it runs while a server is listed.
                PortMonitorTimer.Stop();
                lock (serverLocker)
                {
                    Servers.Add(this);
                }
                PortMonitorTimer.Start();

            }
            else
            {
                return startResult;
            }
            return base.StartDownLoad();
        }

        private async Task HandleBytes(byte[] bytes, int count, ISeverClient client)
        {
            await this.HandleNewBytes(bytes, count);
        }

        public override void StopDownLoad()
        {
            // Once the server is out of the list, the next tick no longer restarts it, and the
            // timer stays stopped if no server remains.
            base.StopDownLoad();
            if (tcpServer != null)
            {
                tcpServer.Stop();
            }
            lock (serverLocker)
            {
                Servers.Remove(this);
            }
        }

        [Description("定时刷新界面回调")]
        static void PortMonitorTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            PortMonitorTimer.Stop();
            lock (serverLocker)
            {
                // A server counts as idle when it has no clients and its last accept was over 60 s
                // ago. With the 60 s timer, a port left without clients is reopened about once a
                // minute.
                IEnumerable<TMOSTcpServerDownLoader> zeros = Servers.Where(s => s.ClientCount == 0 && (DateTime.Now - s.LastAccpetClientTime).TotalSeconds > 60);
                foreach (var item in zeros)
                {
                    item.ReStartListenPort();
                }
                if (Servers.Count > 0)
                {
                    // AutoReset is false, so the handler restarts the timer itself, and only while
                    // servers remain.
                    PortMonitorTimer.Start();
                }
            }
        }

        void ReStartListenPort()
        {
            // A downloader whose IsStop is set is not reopened.
            if (IsStop)
            {
                return;
            }
            if (tcpServer != null)
            {
                tcpServer.ReStartListen();
            }
        }

        static TMOSTcpServerDownLoader()
        {
            PortMonitorTimer = new System.Timers.Timer(60000);
            PortMonitorTimer.AutoReset = false;
            PortMonitorTimer.Elapsed += PortMonitorTimer_Elapsed;
        }

        /// <summary>
        /// Data written by the base class goes to every connected client at once.
        /// </summary>
        protected override void WriteBytes(byte[] bytes, int lenght)
        {
            if (tcpServer != null)
            {
                tcpServer.WriteToAllClients(bytes, 0, lenght);
            }
        }
    }
}
