/*
 * Appends exception and message text to an error log in the Log folder of the application base
 * directory. The file is named after the process, or a given product name, followed by
 * ".Error.Log.txt". For example, process Tool writes to Log\Tool.Error.Log.txt. The static
 * constructor sets this path before first use, and SetStaticProperties(string) redirects later
 * writes. Before a write, a file larger than 1,024,000 bytes is deleted, so the log starts over
 * instead of growing.
 */
using System;
using System.IO;
using QuariLor;
using System.Diagnostics;

namespace AlveTix.OtherModel.APPTool
{
    public static class ErrorLogProccessor
    {

        /// <summary>
        /// 错误日志文件路径
        /// </summary>
      
        public static string ErrorLogPath { get; private set; }

        private static string productName { get; set; }

        /// <summary>
        /// 进程名
        /// </summary>
        private static string currentProgramName { get; set; }

        static ErrorLogProccessor()
        {
            SetStaticProperties();
        }

        /// <summary>
        /// 记录错误信息
        /// </summary>
        /// <param name="e"></param>
        public static void WriteErrorLog(Exception e)
        {
            // Each entry starts with the process name and an [Error] tag; the write result is
            // discarded.
            WriteLog(ErrorLogPath, currentProgramName + "：[Error]" +  e.ToExpMsg());
        }

        public static void WriteThreadErrorLog(Exception e)
        {
            WriteLog(ErrorLogPath, currentProgramName + "：[ThreadError]" + e.ToExpMsg());
        }

        private static CommonExecuteResult WriteLog(string fileName, string expMsg)
        {
            DeleteFileIfTooLong(fileName);
            return FileHelper.AppendString(fileName,expMsg,true);
        }

        /// <summary>
        /// Produces a blank line, a two-space-indented local timestamp, then the message and the
        /// stack trace, each on its own line.
        /// </summary>
        public static string ToExpMsg(this Exception e) {
            return string.Format("\r\n  {0}\r\n{1}\r\n{2}\r\n", DateTime.Now, e.Message, e.StackTrace);
        }

        /// <summary>
        /// 文件过大时，删除文件
        /// </summary>
        /// <param name="fileName"></param>
        private static void DeleteFileIfTooLong(string fileName)
        {
            // The threshold is 1024 * 1000 = 1,024,000 bytes. Delete errors are ignored, so the
            // next write appends to the existing file.
            if(FileHelper.FileSize(fileName) > 1024 * 1000)
            {
                try
                {
                    File.Delete(fileName);
                }
                catch { }
            }
        }

        /// <summary>
        /// 记录错误信息
        /// </summary>
        /// <param name="e"></param>
        public static CommonExecuteResult WriteErrorLog(string e)
        {
            // Unlike the Exception overload, this one adds no process name, and a failed delete
            // throws to the caller instead of being ignored.
            if(FileHelper.FileSize(ErrorLogPath) > 1024 * 1000) {
                File.Delete(ErrorLogPath);
            }
            return FileHelper.AppendString(ErrorLogPath, string.Format("\r\n{0}\r\n{1}", DateTime.Now, e), true);
        }


        public static void SetStaticProperties()
        {
            currentProgramName = Process.GetCurrentProcess().ProcessName;
            productName = currentProgramName;
            ErrorLogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", productName + ".Error.Log.txt");
        }

        /// <summary>
        /// The parameter hides the static productName property, so that property keeps its value;
        /// only ErrorLogPath uses the argument.
        /// </summary>
        public static void SetStaticProperties(string productName)
        {
            currentProgramName = Process.GetCurrentProcess().ProcessName;
            ErrorLogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log",  productName + ".Error.Log.txt");
        }
    }
}
