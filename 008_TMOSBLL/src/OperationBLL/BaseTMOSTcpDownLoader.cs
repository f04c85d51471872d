/*
 * Gathers raw TCP bytes into one buffer and treats 3 seconds of silence as the end of a
 * transmission. Each HandleNewBytes call restarts the one-shot timer under the lock. When the
 * timer fires, CalTimmer_Elapsed drains the buffer, decodes it as UTF-8, parses it with
 * DownLoadDataParser and queues the result in the base class. After the save, the base class calls
 * ReturnSuccessMsg, which sends the UTF-8 bytes of "success" through the subclass's WriteBytes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 基T-MOS数据的Tcp下载器，其Tcp客户端端信息在TMOS客户端
    /// </summary>
    public abstract class BaseTMOSTcpDownLoader : BaseDownLoadDataPlatform
    {
        private static byte[] successContent = Encoding.UTF8.GetBytes(successSignal);
        /// <summary>
        /// Holds the single ASCII ACK control byte, which subclasses send as an acknowledgment.
        /// </summary>
        protected static byte[] ACK = new byte[] { 6 };
        /// <summary>
        /// 两相邻数据包，耗费的时间
        /// </summary>
        private Timer calTimmer=new Timer(3000)
        {
            AutoReset=false,
        };
        private object locker = new object();
        private List<byte> buffers = new List<byte>(1024 * 1024);

        public BaseTMOSTcpDownLoader()
        {
            this.calTimmer.Elapsed += CalTimmer_Elapsed;
            // When the timer fires, decoded text shorter than twice the length of "success" (14
            // characters) is ignored.
            this.MinContentLenght = successSignal.Length*2;
        }
        /// <summary>
        /// 最小字符串长度
        /// </summary>
        private readonly int MinContentLenght;
        private void CalTimmer_Elapsed(object sender, ElapsedEventArgs e)
        {
            string content = string.Empty;
            lock (locker)
            {
                // The buffer is copied and cleared inside the lock, so bytes that arrive meanwhile
                // start a new transmission instead of being lost or decoded twice.
                content = Encoding.UTF8.GetString(this.buffers.ToArray());
                this.buffers.Clear();
            }

            if (content.Length < MinContentLenght)
            {
                return;
            }
            this.OnMsgBroadCast?.Invoke(this as IAutoDownLoadFromPlatForm, $"[{DateTime.Now}]");
            this.OnMsgBroadCast?.Invoke(this as IAutoDownLoadFromPlatForm, $"本次接收完成，接收到数据：");
            this.OnMsgBroadCast?.Invoke(this as IAutoDownLoadFromPlatForm, content);
            var data = this.DownLoadDataParser.ParserOrglData(content);
            // A parse with no original data is dropped, so nothing is saved and no success reply
            // is sent.
            if (data.OriginalDatas.Count < 1)
            {
                return;
            }
            AddCollectionToProcessQueue(data);
        }
        /// <summary>
        /// 数据下载解析器
        /// </summary>
        public IDownLoadDataParser DownLoadDataParser { get; protected set; }


        protected Task HandleNewBytes(byte[] buff, int count)
        {
            lock (locker)
            {
                // The timer has AutoReset off, so stopping and restarting it restarts the 3000 ms
                // wait and it fires only after 3 s with no new bytes; for example, packets at 0 s
                // and 2 s are flushed together at 5 s.
                this.calTimmer.Stop();
                this.buffers.AddRange(new ArraySegment<byte>(buff, 0, count));
                this.OnMsgBroadCast?.Invoke(this as IAutoDownLoadFromPlatForm, $"接收到{count}个字节，缓存{this.buffers.Count}个字节 [{DateTime.Now}]");
                this.calTimmer.Start();
            }
            return Task.CompletedTask;
        }

        protected override void ReturnSuccessMsg()
        {
           this.WriteBytes(successContent, successContent.Length);
        }

        public override void StopDownLoad()
        {
            base.StopDownLoad();
            // With the handler unhooked, a later elapse no longer parses bytes still in the buffer
            // after the stop.
            this.calTimmer.Elapsed -= CalTimmer_Elapsed;
            this.calTimmer.Stop();
        }
        /// <summary>
        /// 往客户实际连接回传消息
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="lenght"></param>
        protected abstract void WriteBytes(byte[] bytes,int lenght);

        private const string successSignal = "success";
    }
}
