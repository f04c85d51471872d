/*
 * Writes log lines to per-logger text files in the background and keeps a short in-memory copy per
 * message type. WriteLogger only queues a pooled Message on one static processing loop that all
 * loggers share; the loop calls the owning logger's writeLogger and then returns the Message to
 * its pool. writeLogger appends to the in-memory buffer, writes the line to a FileStream that is
 * reopened whenever GetLogFileName returns a new path, and then raises LogAppendEvent outside the
 * lock. Close shares closeLock with writeLogger, so messages still queued after Close are dropped.
 */
using AlveTix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using AlveTix.OtherModel;
using AlveTix.OtherModel.APPTool;

namespace TsControlor.BLL.DeformationMonitoring
{
    /// <summary>
    /// 基本管理器
    /// </summary>
    public class BaseMsLogger : IMsLogger
    {
        /// <summary>
        /// Shared by every logger instance; started lazily by the first WriteLogger call, so
        /// messages from all loggers are handled one at a time in queue order.
        /// </summary>
        private static CommonProcessLoop<Message> CommonProcessLoop = new CommonProcessLoop<Message>();
        #region 内置类型
        /// <summary>
        /// 处理消息序列使用的类型
        /// </summary>
        private class Message : IPoolObject<Message>
        {
            private static ObjectPool<Message> objectPool;
            static Message()
            {
                objectPool = new ObjectPool<Message>(() => new Message(), 600);
            }
            public static Message Allocate()
            {
                return objectPool.Allocate();
            }
            /// <summary>
            /// Checks IsCollected before and again inside the lock, so two concurrent Free calls
            /// hand the object back to the pool at most once.
            /// </summary>
            public void Free()
            {
                if (IsCollected)
                {
                    return;
                }
                lock (this)
                {
                    if (IsCollected)
                    {
                        return;
                    }
                    IsCollected = true;
                    objectPool.Free(this);
                }
            }
            public bool IsCollected { get; private set; } = false;
            public BaseMsLogger Logger { get; set; }
            public string Msg { get; set; }
            public LogType MsgType { get; set; }
        }
        #endregion

        /// <summary>
        /// 日志追加对象
        /// </summary>
        public event Action<IMsLogger, string, LogType> LogAppendEvent;

        /// <summary>
        /// 日志文件名
        /// </summary>
        string FileName { get; set; }

        /// <summary>
        /// 保存运行日志的对象
        /// </summary>
        Dictionary<LogType, StringBuilder> LogBuffer = new Dictionary<LogType, StringBuilder>()
        {
            {LogType.MeasureMsg,new StringBuilder(4096) },
            {LogType.CommunicateMsg,new StringBuilder(4096) }
        };

        /// <summary>
        /// Builds the file name from the non-empty parts in project, task, instrument order, joined
        /// by "-": project "P", task "", instrument "TS1" gives "P-TS1.txt"; if all three are empty
        /// the name is just ".txt".
        /// </summary>
        public BaseMsLogger(string TaskName, string ProjectName, object owner, string instrumentName = "")
        {
            this.TaskName = TaskName;
            this.ProjectName = ProjectName;
            this.Owner = owner;
            var strList = new List<string>(3);
            if (!string.IsNullOrEmpty(ProjectName))
            {
                strList.Add(ProjectName);
            }
            if (!string.IsNullOrEmpty(TaskName))
            {
                strList.Add(TaskName);
            }
            if (!string.IsNullOrEmpty(instrumentName))
            {
                strList.Add(instrumentName);
            }

            FileName = string.Join("-", strList) + ".txt";
            GetLogFileName = DeFaultGetLogFileName;
        }

        public BaseMsLogger(string fileNameWithExt)
        {
            FileName = fileNameWithExt;

            GetLogFileName = DeFaultGetLogFileName;
        }

        /// <summary>
        /// FileName is not set here, so the supplied delegate alone decides the path and
        /// DeFaultGetLogFileName is never used.
        /// </summary>
        public BaseMsLogger(Func<string> getFileName)
        {
            this.GetLogFileName = getFileName;
        }

        public string TaskName { get; set; }
        public string ProjectName { get; set; }
        /// <summary>
        /// 跟踪日志的对象
        /// </summary>
        public object Owner { get; set; }

        public void WriteLogger(string msgStr)
        {
            WriteLogger(msgStr, LogType.MeasureMsg);
        }

        /// <summary>
        /// Returns as soon as the message is queued; the file write and LogAppendEvent happen later
        /// on the loop, so callers must not expect the text in the file or buffer when this
        /// returns.
        /// </summary>
        public void WriteLogger(string msgStr, LogType msgType)
        {
            #region 新方法
            if (!CommonProcessLoop.IsStarted)
            {
                CommonProcessLoop.Start(mmsg =>
                {
                    mmsg.Logger.writeLogger(mmsg.Msg, mmsg.MsgType);
                    mmsg.Free();
                });
            }
            var msg = Message.Allocate();
            msg.Logger = this;
            msg.Msg = msgStr;
            msg.MsgType = msgType;
            CommonProcessLoop.AddItemToProcessQueue(msg);
            #endregion
        }
        /// <summary>
        /// Only LogType.MeasureMsg and LogType.CommunicateMsg have buffers, so any other type fails
        /// at the dictionary indexer.
        /// </summary>
        private void writeLogger(string msg,LogType msgType)
        {
            Action<IMsLogger, string, LogType> handler;
            lock (closeLock)
            {
            if (isClosed) return;
            #region 切换新文件的时候日志文件写入
            // Empties the whole buffer rather than trimming it once the new text would reach the
            // capacity (4096 to begin with), so the buffer holds only recent lines: with 4000
            // characters buffered and a 200-character message, the buffer is cleared and then
            // holds just that message.
            if (LogBuffer[msgType].Length + msg.Length >= LogBuffer[msgType].Capacity)
            {
                LogBuffer[msgType].Clear();
            }
            #endregion
            LogBuffer[msgType].AppendLine(msg);

            WriteLine(msg);
            // The handler is copied inside the lock and invoked after it, so subscribers run
            // without holding closeLock and a concurrent Close cannot null the event mid-call.
            handler = LogAppendEvent;
            }

            handler?.Invoke(this, msg, msgType);

            // Subscribers get the message and then a separate newline, in two calls.
            handler?.Invoke(this, Environment.NewLine, msgType);
        }

        FileStream fileStream { get; set; }
        /// <summary>
        /// Any failure to create the directory, open or write is swallowed; the line is then
        /// missing from the file but is still in the buffer and still reaches LogAppendEvent.
        /// </summary>
        private void WriteLine(string content)
        {
            string fileName = GetLogFileName();
            // A different path (for example a new date folder from DefaultDirc) closes the old
            // stream so the next line goes to the new file.
            if (fileStream != null && fileStream.Name != fileName)
            {
                try
                {
                    fileStream.Close();
                    fileStream = null;
                }
                catch { }
            }
            if (fileStream == null)
            {
                try
                {
                    string dir = Path.GetDirectoryName(fileName);
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }

                    // Append mode keeps earlier content, and FileShare.ReadWrite lets other
                    // processes open the file while it is held here.
                    fileStream = new FileStream(fileName,
                        FileMode.Append,
                        FileAccess.Write,
                        FileShare.ReadWrite,
                        1024);
                }
                catch
                {
                }
            }
            if (fileStream == null) return;
            try
            {
                var buffer = Encoding.UTF8.GetBytes(content);
                fileStream.Write(buffer, 0, buffer.Length);
                // Each line ends with CR LF (13, 10), written after the UTF-8 bytes.
                fileStream.WriteByte(13);
                fileStream.WriteByte(10);
            }
            catch { }
        }

        /// <summary>
        /// 获取日志文件名
        /// </summary>
        public Func<string> GetLogFileName { get; set; }

        static string currentDir = "";
        /// <summary>
        /// Yields StartupPath\Log\yyyyMMdd for the current date; the directory check runs only when
        /// that path differs from the cached one, so once per day change rather than on every line.
        /// </summary>
        protected static string DefaultDirc
        {
            get
            {
                var dir = Path.Combine(Application.StartupPath, "Log", DateTime.Now.ToString("yyyyMMdd"));
                if (dir != currentDir)
                {
                    currentDir = dir;
                    FileHelper.CheckDirectory(currentDir);
                }
                return currentDir;
            }
        }

        string DeFaultGetLogFileName()
        {
            return Path.Combine(DefaultDirc, FileName);
        }
        /// <summary>
        /// After Close the buffers are gone, so an empty string is returned instead of reading
        /// them.
        /// </summary>
        public string GetBufferString(LogType logType)
        {
            if (isClosed)
            {
                return string.Empty;
            }
            return LogBuffer[logType].ToString();
        }

        /// <summary>
        /// 清空缓存
        /// </summary>
        public void CleanBuffer()
        {
            lock (LogBuffer)
            {
                foreach (var buffer in LogBuffer.Values)
                {
                    buffer.Clear();
                }
            }
        }
        bool isClosed { get; set; }
        private readonly object closeLock = new object();
        /// <summary>
        /// 关闭日志
        /// </summary>
        public void Close()
        {
            lock (closeLock)
            {
            if (isClosed) return;
            isClosed = true;
            LogAppendEvent = null;
            LogBuffer.Clear();
            LogBuffer = null;
            GetLogFileName = null;
            if (fileStream != null)
            {
                try
                {
                    fileStream.Close();
                    fileStream = null;
                }
                catch { }
            }
            }
        }
    }
}
