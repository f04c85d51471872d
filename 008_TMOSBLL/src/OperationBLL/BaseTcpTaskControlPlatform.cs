/*
 * Fetches a task's control data from a TCP server. It connects to the configured Ip and Port on a
 * thread-pool thread, waits for the first chunk the server sends and returns it as bytes in a
 * result object. Connection and read failures are returned in InnerException instead of being
 * thrown.
 */
using QuariLor;
using AlveTix;
using AlveTix.GalrerenComunication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using TcpSocket;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    public class BaseTcpTaskControlPlatform : BaseTaskControlPlatform, IGetBytes
    {
        public BaseTcpTaskControlPlatform() : base()
        {
            this.PlatformName = "Tcp任务控制器";
            this.Introduce = "通过访问Tcp服务器，获取控制指令";
            this.IsAllowSetAccessInterval = true;
            this.MinAccessInterval = 5000;
            this.IsNeedInputHost = true;
            this.IsNeedUrl = false;
        }

        public async Task<CommonExecuteResult<byte[]>> GetBytes()
        {
            // Runs the blocking connect and receive loop on the thread pool, so the caller's
            // thread is not held through the timeouts of up to 10 s and the 1 s pauses.
            return await Task.Run<CommonExecuteResult<byte[]>>(getBytes);
        }

        private CommonExecuteResult<byte[]> getBytes()
        {
            CommonExecuteResult<byte[]> res = new CommonExecuteResult<byte[]>();
            TcpClient client = new TcpClient();
            try
            {
                // Waits at most 10000 ms for the connection. A connect error arrives from Wait as
                // an exception and is caught below.
                if (!client.ConnectAsync(Ip, Port).Wait(10000))
                {
                    res.InnerException = new Exception("连`接服务器超时");
                    return res;
                }
            }
            catch (Exception ex)
            {
                client.Dispose();
                res.InnerException = ex;
                return res;
            }
            List<byte> bytes = new List<byte>(1000);
            /*使用TCP客户端，指定服务端的IP地址和端口号*/
            try
            {
                // Sets the timeout on both the client and its socket; a read that waits longer
                // than 10 s throws and ends in the catch below.
                client.ReceiveTimeout = client.Client.ReceiveTimeout = 10000;
                int count = 0;
                int zeros = 0;
                // Stops after the first read that returns data or after 10 reads. Each read holds
                // at most 100 bytes, so the result is never longer than 100 bytes. A read
                // returning 0 means the server closed its side; ten of them in a row, each
                // followed by a 1 s pause, give an empty but successful result.
                while (count == 0 && zeros < 10)
                {
                    zeros++;
                    byte[] rv = new byte[100];
                    count = client.Client.Receive(rv);
                    if (count > 0)
                    {
                        bytes.AddRange(ByteHelper.GetRange(rv, 0, count));
                    }
                    System.Threading.Thread.Sleep(1000);
                }

                res.Content = bytes.ToArray();
                res.IsSuccess = true;

                return res;
            }
            catch (Exception ex)
            {
                res.InnerException = ex;
                return res;
            }
            finally
            {
                MyTcpClient.CloseAndDisposeTcpClient(client);
            }
        }

        /// <summary>
        /// 判断关联数据格式是否正确
        /// </summary>
        /// <param name="UserData">传入参数</param>
        public override CommonExecuteResult IsUserDataStringCorrect(string UserData)
        {
            return CommonExecuteResult.Success;
        }
    }
}
