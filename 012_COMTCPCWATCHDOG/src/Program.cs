using System;

namespace COM_TCPC_WATCHDOG
{
    class Program
    {
        static void Main(string[] args)
        {
            AlveTix.OtherModel.APPTool.WatchDog watchDog = new AlveTix.OtherModel.APPTool.WatchDog();
            watchDog.MsgBroadCastEvent += watchDog_MsgBroadCastEvent;
            try
            {
                watchDog.HideWindow();//隐藏控制台窗口
            }
            catch (EntryPointNotFoundException)
            {
                // Outside Windows (Mono) kernel32/user32 have no such entry: there is no console window to hide.
            }
            watchDog.UseFile = true;//启用文件模式
            watchDog.TargetProgram = "COM-TCPC";//设置要守护的对象
            // BaseDirectory ends with a separator, so the file name is appended directly.
            watchDog.TargetProgramActiveFile = AppDomain.CurrentDomain.BaseDirectory + $"COM-TCPC_self_ActiveFile.txt";//设置这个对象的存活文件
            watchDog.StartWatchDog();

            // Blocks the main thread so the process stays alive while the watchdog runs; any key
            // press ends the program and stops watching.
            // Without a terminal (stdin redirected) ReadKey returns at once under Mono: wait for a
            // character or the end of the input instead.
            if (Console.IsInputRedirected) Console.Read();
            else Console.ReadKey();
        }

        private static void watchDog_MsgBroadCastEvent(string Msg, object Sender = null)
        {
            Console.WriteLine(Msg);
        }
    }
}
