/*
 * Runs one command line through a hidden cmd.exe and returns what it wrote to standard output. The
 * command and then "exit" are written to the shell's redirected input, so the shell ends after the
 * command. Once it ends, the output stream closes and can be read to its end.
 */
using System.Diagnostics;

namespace AlveTix.OtherModel
{
    public class CMDHelper
    {

        /// <summary>
        /// 执行cmd CMD
        /// </summary>
        /// <param name="CMD"></param>
        static public void RunCMD(string CMD, out string msg, int TimeOutMillisec = 60 * 1000)
        {
            // An empty working directory means the child inherits the current directory.
            msg = RunCMD(CMD, string.Empty, TimeOutMillisec);
        }
        /// <summary>
        /// 执行cmd CMD
        /// </summary>
        /// <param name="CMD"></param>
        static public string RunCMD(string CMD, string workingDir, int TimeOutMillisec = 60 * 1000)
        {
            string rst;
            using (Process myProcess = new Process())
            {
                //设定程序名
                myProcess.StartInfo.FileName = "cmd.exe";
                //关闭Shell的使用
                myProcess.StartInfo.UseShellExecute = false;
                //重定向标准输入 
                myProcess.StartInfo.RedirectStandardInput = true;
                //重定向标准输出
                myProcess.StartInfo.RedirectStandardOutput = true;
                //重定向错误输出
                myProcess.StartInfo.RedirectStandardError = true;
                //设置不显示窗口 
                myProcess.StartInfo.CreateNoWindow = true;

                if (!string.IsNullOrEmpty(workingDir))
                {
                    myProcess.StartInfo.WorkingDirectory = workingDir;
                }

                //启动
                myProcess.Start();
                // No ErrorDataReceived handler is attached, so error lines are read asynchronously
                // and dropped rather than returned.
                myProcess.BeginErrorReadLine();

                myProcess.StandardInput.WriteLine(CMD);
                myProcess.StandardInput.AutoFlush = true;
                // "exit" closes the shell, which closes standard output and lets ReadToEnd return.
                // With AutoFlush now on, this write also flushes the command written before it.
                myProcess.StandardInput.WriteLine("exit");

                //读出输出流
                rst = myProcess.StandardOutput.ReadToEnd();
                //等待命令执行完成
                myProcess.WaitForExit(TimeOutMillisec);
            }
            return rst;
        }
    }
}
