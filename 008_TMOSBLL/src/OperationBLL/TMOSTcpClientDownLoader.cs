/*
 * Downloads data from another instance as a TCP client and feeds it through the base downloader.
 * StartDownLoad picks the parser whose Name matches OrglDFormat, builds the client with its event
 * handlers and starts it. Only after the client starts does it start the base process loop.
 * Incoming bytes go to HandleNewBytes, and save acknowledgments go back through WriteBytes on the
 * same client. StopDownLoad stops the base pipeline before disposing the client.
 */
using QuariLor;
using System;
using System.Linq;
using TcpSocket.Client;
using TMOS_BLL.Model;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 下载TMOS历史数据
    /// </summary>
    [System.ComponentModel.Description("从另一个TMOS上下载数据")]
    public class TMOSTcpClientDownLoader : BaseTMOSTcpDownLoader ,IAutoDownLoadFromPlatForm,IBasePlatFrom
    {
        public new const string NAME = "TCP客户端下载器";
        /// <summary>
        /// Builds the label from the settings' Ip and Port.
        /// </summary>
        public string GetDescription(TMOS_DAL.MODEL.IDownLoadPlatformSettting PlatformInfo)
        {
            return $"服务器{PlatformInfo.Ip}:{PlatformInfo.Port}";
        }
        /// <summary>
        /// Marks this platform as needing a host and a selectable data format, but no URL, user
        /// data or credentials.
        /// </summary>
        public TMOSTcpClientDownLoader()
        {
            this.PlatformName = NAME;
            IsEnableSelectFormat = true;
            DefaultOrglDFormat = "Foshan-leica-TM30/TM50";
            IsNeedInputHost = true;
            this.IsNeedUrl =false;
            this.IsNeedUserData =false;
            this.IsNeedUserNameAndPsw = false;
        }

        /// <summary>
        /// Counts disconnects started by the client over the whole life of the instance;
        /// StartDownLoad does not reset it.
        /// </summary>
        int noDataTimes = 0;
        /// <summary>
        /// 开始下载数据
        /// </summary>
        /// <returns></returns>
        public override CommonExecuteResult StartDownLoad()
        {
            //初始化解析器
            DownLoadDataParser = SetDownLoadPlatformInfoBLL.DOWNLOADPARSEIES.FirstOrDefault(t => t.Name == OrglDFormat);
            // Without a matching parser nothing is started, and the error result names the format
            // that was not found.
            if (this.DownLoadDataParser == null)
            {
                return new CommonExecuteResult(new Exception("没有找到" + OrglDFormat + "格式"));
            }

            //开启客户端
            tcpClient = new MyAsyncTcpSocketClient(Server, Port,true)
            {
                MsgBroadCast = (msg,send,isError) =>
                {
                    // Only messages not flagged as errors are forwarded to listeners.
                    if(isError==false)
                    {
                        this.OnMsgBroadCast?.Invoke(this,msg);
                    }
                },
                ConnectSeverBreakEvent = sender =>
                {
                    this.OnMsgBroadCast?.Invoke(this, $"与服务器连接断开 [{System.DateTime.Now}]");
                    return System.Threading.Tasks.Task.CompletedTask;
                },
                ConnectSeverSuccessEvent = sender =>
                {
                    this.OnMsgBroadCast?.Invoke(this, $"已连接到服务器[{Server}:{Port}] [{System.DateTime.Now}]");
                    return System.Threading.Tasks.Task.CompletedTask;
                },
                OnInitiativeDisConnectClient = (sender, e) =>
                {
                    //这是为了收到一定数量的数据包后发出ACK，表征这次数据可用保存到数据库了
                    //客户端则可以发送新的数据包
                    noDataTimes++;
                    // On every fifth disconnect, CancelReConnect is set to false and nothing is
                    // sent. On the others, a one-byte ACK is sent and CancelReConnect takes the
                    // write's success. For example, counts 1 to 4 send an ACK, 5 does not, and 6
                    // to 9 send again.
                    if (noDataTimes % 5 == 0)
                    {
                        e.CancelReConnect = false;
                        return System.Threading.Tasks.Task.CompletedTask;
                    }
                    else
                    {
                        e.CancelReConnect = this.tcpClient.WriteBytes(TMOSTcpClientDownLoader.ACK, 1).IsSuccess;
                        return System.Threading.Tasks.Task.CompletedTask;
                    }
                },
                UnBufferedReceiveDataEvent = async (byte[] buff, int count, IActClient sender) =>
               {
                   // Only the first count bytes of buff are valid, so both are passed on.
                   await this.HandleNewBytes(buff, count);
               }
            };
            CommonExecuteResult startResult = tcpClient.Start();
            // If the client fails to start, the base loop is not started and the client's result
            // is returned.
            if (!startResult.IsSuccess)
            {
                return startResult;
            }
            return base.StartDownLoad();
        }
        /// <summary>
        /// 停止数据下载
        /// </summary>
        public override void StopDownLoad()
        {
            base.StopDownLoad();
            // tcpClient is null if StartDownLoad was never called or returned before creating it.
            this.tcpClient?.Dispose();
        }
        protected override void WriteBytes(byte[] bytes, int lenght)
        {
            // Writes made before a client exists are dropped, and the write result is not checked.
            if (tcpClient != null)
            {
                tcpClient.WriteBytes(bytes, lenght);
            }
        }
        private MyAsyncTcpSocketClient tcpClient;

    }
}
