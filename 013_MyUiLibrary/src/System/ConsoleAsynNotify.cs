using System.Runtime.CompilerServices;

namespace System
{
    /// <summary>
    /// 控制台使用的消息通知类.
    /// 使用例子
    /// ConsoleAsynNotify con = new ConsoleAsynNotify { TimerEnable = false };
    /// con.Advance(r.Length, "读取文件开始...");
    /// </summary>
    public class ConsoleAsynNotify : DefaultAsynNotify
    {
        /// <summary>
        /// 初始化一个控制台异步消息通知类.
        /// </summary>
        public ConsoleAsynNotify()
        {
            // The console writer does not use the timer; each step is printed as it arrives.
            TimerEnable = false;
        }

        /// <summary>
        /// The work amount is not used; only the message text is printed, one line per call.
        /// </summary>
        public override void Advance(double work, string message = "")
        {
            Console.WriteLine(message);
        }
    }
}
