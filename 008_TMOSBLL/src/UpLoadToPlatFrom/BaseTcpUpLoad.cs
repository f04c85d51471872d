/*
 * Sends exported monitoring data to a TCP server and judges the upload by the server's reply.
 * SendOrglD and SendResultD are called by the base class's upload flow. Each one exports the
 * collection to a temp file through the base class, reads the file's bytes, deletes the file, and
 * passes the bytes to WriteData. WriteData calls writeData_, which opens a client to Server and
 * Port, sends the bytes in chunks once the connection is ready, and collects every received byte
 * until a fixed wait ends. WriteData then decodes that buffer and treats any text containing "suc"
 * as success.
 */
using QuariLor;
using AlveTix;
using AlveTix.GalrerenComunication;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using TcpSocket;
using TcpSocket.Client;
using TMOS_BLL.Model;

namespace TMOS_BLL.UpLoadToPlatFrom
{
    /// <summary>
    /// 基于Tcp通讯的上传平台
    /// </summary>
    public abstract class BaseTcpUpLoad : BaseUpLoadPlatFormOperator, IUpLoadToPlatform
    {
        /// <summary>
        /// 读取超时时间
        /// </summary>
        protected int ReadTimeOut { get; set; } = 30000;
        /// <summary>
        /// 每次发送数据量（字节数）
        /// </summary>
        protected int SendBytesCountPerTime { get; set; } = 1000;

        /// <summary>
        /// Marks this platform as needing a host but no URL, user data or credentials, and lets the
        /// user choose export formats, with the JSON-named exporters as the defaults for both kinds
        /// of data.
        /// </summary>
        public BaseTcpUpLoad()
        {
            PlatformName = "Tcp上传";
            IsNeedUrl = false;
            IsNeedInputHost = true;
            IsNeedUserData = false;
            IsNeedUserNameAndPsw = false;
            Introduce = "返回： success:上传成功; fail:上传失败";
            IsEnableSelectFormat = true;
            DefaultOrglDFormat = OperationBLL.SaveAs.OrglDataSaveToJson.NAME;
            DefaultResultDFormat = OperationBLL.SaveAs.ResultDataSaveToJson.NAME;
        }

        /// <summary>
        /// 发送原始数据
        /// </summary>
        /// <param name="DataCollection"></param>
        /// <returns></returns>
        protected override async Task<CommonExecuteResult<string>> SendOrglD(DataCollection DataCollection)
        {
            CommonExecuteResult<string> re = await SaveOrglTempFile(DataCollection);

            // A failed export already carries its exception and has no file to delete, so it is
            // returned unchanged.
            if (!re.IsSuccess)
                return re;

            // The temp file is deleted on both branches, and delete errors are ignored, so a read
            // failure does not leave the export behind.
            if (FileHelper.ReadBytes(re.Content, out byte[] bytes, out string ErrInfo))
            {
                // 删除临时文件
                try
                { File.Delete(re.Content); }
                catch { }

                // The bytes are already in memory, so the file is removed before the send begins.
                return await WriteData(bytes);
            }
            else
            {
                try
                { File.Delete(re.Content); }
                catch { }
                re.InnerException = new Exception("读取字节错误：" + ErrInfo);
                return re;
            }
        }

        /// <summary>
        /// 发送结果数据
        /// </summary>
        /// <param name="DataCollection"></param>
        /// <returns></returns>
        protected override async Task<CommonExecuteResult<string>> SendResultD(DataCollection DataCollection)
        {
            // Follows the same steps as SendOrglD but uses the result exporter, whose returned
            // path may differ from the requested name.
            CommonExecuteResult<string> re = await SaveResultTempFile(DataCollection);

            if (!re.IsSuccess)
                return re;

            if (FileHelper.ReadBytes(re.Content, out byte[] bytes, out string ErrInfo))
            {
                // 删除临时文件
                try
                { File.Delete(re.Content); }
                catch { }

                return await WriteData(bytes);
            }
            else
            {
                try
                { File.Delete(re.Content); }
                catch { }
                re.InnerException = new Exception("读取字节错误：" + ErrInfo);
                return re;
            }
        }

        /// <summary>
        /// 发送字节流，并等待服务器返回
        /// </summary>
        /// <param name="Content"></param>
        /// <returns></returns>
        protected Task<CommonExecuteResult<byte[]>> writeData(byte[] Content)
        {
            return writeData_(Content);
        }

        async Task<CommonExecuteResult<byte[]>> writeData_(byte[] Content)
        {
            // Becomes true only after every chunk has been written, and it alone decides IsSuccess
            // in the returned result.
            bool haveSendOnce = false;

            // The receive callback fills this for the whole life of the connection, and its final
            // contents are the reply handed to WriteData.
            List<byte> receiveBuffer = new List<byte>(2000);
            var tcpClient = new VELVIVIKTcpClient(Server, Port, false);
            // Runs when the client reports the connection ready, and the whole payload is sent
            // inside this callback. If a chunk fails, the client is stopped and haveSendOnce stays
            // false.
            tcpClient.ReadyForConnetInstrEvent = (client) =>
            {
                // One buffer is reused for every chunk, and only the count passed to WriteBytes
                // tells how much of it is valid.
                byte[] oneTime = new byte[SendBytesCountPerTime];
                // 分数据块发送
                for (int i = 0; i < Content.Length; i += SendBytesCountPerTime)
                {
                    // Example with 2500 bytes and 1000 per chunk: i=0 and i=1000 send full chunks,
                    // and i=2000 takes the else branch and sends 500. With exactly 2000 bytes,
                    // i=1000 takes the else branch and sends 1000. Empty content skips the loop
                    // and still counts as sent.
                    if (i + SendBytesCountPerTime < Content.Length)
                    {
                        Array.Copy(Content, i, oneTime, 0, SendBytesCountPerTime);

                        var re = client.WriteBytes(oneTime, SendBytesCountPerTime);
                        if (!re.IsSuccess)
                        {
                            client.Stop();

                            return Task.CompletedTask;
                        }
                    }
                    else
                    {
                        Array.Copy(Content, i, oneTime, 0, Content.Length - i);

                        var re = client.WriteBytes(oneTime, Content.Length - i);
                        if (!re.IsSuccess)
                        {
                            client.Stop();

                            return Task.CompletedTask;
                        }
                    }
                }
                haveSendOnce = true;

                Logs.Add($"共向{Server}:{Port}发送{Content.Length}字节");
                return Task.CompletedTask;
            };
            // Only the first count bytes of each received block are appended, since the incoming
            // array may be larger than the data it holds.
            tcpClient.NewBytesReceive = (a, bytes, count) =>
            {
                for (int i = 0; i < count; i++)
                {
                    receiveBuffer.Add(bytes[i]);
                }
                return Task.CompletedTask;
            };

            // If Start fails, the method returns at once with Start's exception and does not wait.
            var startRes = tcpClient.Start();
            if (!startRes.IsSuccess)
            {
                return new CommonExecuteResult<byte[]>(startRes.InnerException);
            }

            // 等待接收完毕
            {

                // Always runs twenty one-second delays, whether or not the send ended early or a
                // reply arrived. Bytes that come after this point are not collected.
                int i = 0;
                while (i++ < 20)
                {
                    await Task.Delay(1000);
                }
            }
            tcpClient.Stop();

            // IsSuccess comes only from haveSendOnce. InnerException is always filled, with the
            // connect exception or else a timeout message, so callers must check IsSuccess and not
            // the exception.
            return new CommonExecuteResult<byte[]>(receiveBuffer.ToArray()) { IsSuccess = haveSendOnce, InnerException = tcpClient.ConnectException ?? new Exception($"20s内未连接到{Server}:{Port}") };
        }

        /// <summary>
        /// 向指定网络端口发送字节流
        /// </summary>
        /// <param name="Content"></param>
        /// <returns></returns>
        public async Task<CommonExecuteResult<string>> WriteData(byte[] Content)
        {
            // A failed connect or send returns its exception without looking at any reply.
            var resbff = await writeData(Content);
            if (!resbff.IsSuccess)
            {
                return new CommonExecuteResult<string>(resbff.InnerException);
            }

            #region 接收缓冲
            byte[] buffer = resbff.Content;

            // The reply's encoding is not fixed, so it is decoded as UTF-16, UTF-8 and the system
            // default, and a match in any one of them counts.
            var reStr1 = Encoding.Unicode.GetString(buffer);
            var reStr2 = Encoding.UTF8.GetString(buffer);
            var reStr3 = Encoding.Default.GetString(buffer);

            // The match is case-insensitive and needs only "suc" somewhere in the text, so
            // "success" or "SUCCESS" both pass, while an empty reply fails.
            if (reStr1.ToLower().Contains("suc") || reStr2.ToLower().Contains("suc") || reStr3.ToLower().Contains("suc"))
            {
                return CommonExecuteResult<string>.Success;
            }
            else
            {
                // Only the UTF-8 decoding is shown in the error message.
                return new CommonExecuteResult<string>(new Exception("服务器没有返回成功标志，服务器消息：" + reStr2));
            }
            #endregion
        }

    }
}
