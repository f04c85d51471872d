// Stand-in for COM-TCPC, the program COM-TCPC-WATCHDOG keeps running; the program itself is not in
// the tree. It shows it is alive the way the watchdog checks it: every 10 s it rewrites
// COM-TCPC_self_ActiveFile.txt beside itself (one byte, as the watchdog writes its own file), until it
// is killed. It reads no keys, so the watchdog sharing its terminal keeps them.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace COM_TCPC
{
    class Program
    {
        static void Main(string[] args)
        {
            string activeFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "COM-TCPC_self_ActiveFile.txt");
            Console.WriteLine("COM-TCPC started, process " + Process.GetCurrentProcess().Id + " " + DateTime.Now);
            while (true)
            {
                File.WriteAllBytes(activeFile, new byte[] { 0 });
                Thread.Sleep(10 * 1000);
            }
        }
    }
}
