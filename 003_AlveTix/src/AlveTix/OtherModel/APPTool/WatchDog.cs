/*
 * Keeps an external program running. The constructor reads the target's name, its activity-file
 * path and the useFile flag from app settings. StartWatchDog arms a 10-second one-shot timer whose
 * handler rearms it in a finally block. Each tick refreshes this process's own activity file,
 * starts the target from the base directory when no process has its name, and kills it when it is
 * not responding or, with UseFile, when its activity file is more than 30 seconds old. Each tick
 * with the target present also kills WerFault, the Windows error reporting process.
 * StartWatchDogFromUi separately launches the target elevated and shares startLocker with
 * StartProgram.
 */
using QuariLor;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Timers;

namespace AlveTix.OtherModel.APPTool
{
    public class WatchDog
    {
        /// <summary>
        /// Suffix added to this process's name to form its own activity file name.
        /// </summary>
        public const string SELF_ACTIVE_FILE_EXTENTION = "_self_ActiveFile.txt";
        /// <summary>
        /// A single timer, reused across StartWatchDog calls.
        /// </summary>
        private Timer dogDoor;

        [DllImport("kernel32.dll", EntryPoint = "GetConsoleWindow")]
        private static extern IntPtr GetConsoleWindow();

        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "FindWindowEx")]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, string lParam);

        [DllImport("User32.dll", EntryPoint = "ShowWindow")]
        private static extern bool ShowWindow(IntPtr hWnd, int type);

        private bool windowHide { get; set; } = false;
        public event Action<string, object> MsgBroadCastEvent;
        private void risMsgBroadCastEvent(String msg)
        {
            if (MsgBroadCastEvent != null)
            {
                MsgBroadCastEvent(msg, this);
            }
        }

        private bool useFile = false;
        public bool UseFile
        {
            get
            {
                return useFile;
            }
            set
            {
                useFile = value;
            }
        }

        string targetProgram = string.Empty;
        public string TargetProgram
        {
            get
            {
                return targetProgram;
            }
            set
            {
                targetProgram = value;
            }
        }

        string targetProgramActiveFile = string.Empty;
        public string TargetProgramActiveFile
        {
            get
            {
                return targetProgramActiveFile;
            }
            set
            {
                targetProgramActiveFile = value;
            }
        }

        /// <summary>
        /// Lives in the base directory and is named after the current process, with any ".exe"
        /// removed. Example: process "Guard" gives "Guard_self_ActiveFile.txt".
        /// </summary>
        string selfActiveFile = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, Process.GetCurrentProcess().ProcessName.Replace(".exe", "") + SELF_ACTIVE_FILE_EXTENTION);//本程序状态文件

        /// <summary>
        /// FileMode.Truncate empties an existing file and one zero byte is written, which updates
        /// its last write time. Truncate fails on a missing file, and the exception is swallowed,
        /// so nothing is written then.
        /// </summary>
        private void WriteActiveFile()
        {
            try
            {
                using (var fs = new FileStream(selfActiveFile, FileMode.Truncate, FileAccess.Write))
                {
                    fs.WriteByte(0);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Wait(0) does not block: a start that overlaps another start, including
        /// StartWatchDogFromUi, returns at once instead of launching a second time.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim startLocker = new System.Threading.SemaphoreSlim(1, 1);
        private void StartProgram()
        {
            if (!startLocker.Wait(0)) return;

            risMsgBroadCastEvent("启动程序" + DateTime.Now.ToString());
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, TargetProgram + ".exe")));
            }
            catch (Exception ex)
            {
                risMsgBroadCastEvent(string.Format("启动程序时发生：{0}", ex.Message));
            }
            finally
            {
                startLocker.Release();
            }
        }

        /// <summary>
        /// True when no process has the target's name or the first match is not responding. With
        /// UseFile it is also true when the activity file's last write is more than 30 seconds old:
        /// for example, 45 s &gt; 30. A missing activity file counts as active.
        /// </summary>
        private bool IsProgramNoActivityForWhile()
        {
            System.Diagnostics.Process[] pro = System.Diagnostics.Process.GetProcessesByName(TargetProgram);
            if (pro.Count() < 1)
            {
                return true;
            }
            if (!pro[0].Responding)
            {
                return true;
            }
            bool b = false;
            if (UseFile && System.IO.File.Exists(TargetProgramActiveFile))
            {
                FileInfo fif = new System.IO.FileInfo(TargetProgramActiveFile);
                DateTime laste = fif.LastWriteTime;
                double e = (DateTime.Now - laste).TotalSeconds;
                b = e > 30;
            }
            return b;

        }

        /// <summary>
        /// Monitor.TryEnter on this lock makes an overlapping StartWatchDog return false right
        /// away.
        /// </summary>
        private readonly object locker = new object();
        /// <summary>
        /// A missing or unparsable useFile setting leaves UseFile false.
        /// </summary>
        public WatchDog()
        {
            TargetProgram = ConfigurationTool.GetAppSetting("TargetProgram");
            TargetProgramActiveFile = ConfigurationTool.GetAppSetting("TargetProgramActiveFile");
            var str = ConfigurationTool.GetAppSetting("useFile");
            bool astatus;
            if (bool.TryParse(str, out astatus))
            {
                this.UseFile = astatus;
            }
        }

        public void StopWatchDog()
        {
            if (dogDoor != null)
                dogDoor.Stop();
        }
        /// <summary>
        /// Returns false when no target is configured, or when UseFile is on but no target activity
        /// file is set. Under UseFile the own activity file is created first so that
        /// WriteActiveFile's Truncate can open it. AutoReset false means ticks never overlap: the
        /// next one is armed only after a check finishes. Calling it again restarts the countdown.
        /// </summary>
        public bool StartWatchDog()
        {
            if (!System.Threading.Monitor.TryEnter(locker))
            {
                return false;
            }
            try
            {
                if (string.IsNullOrEmpty(this.TargetProgram)) return false;
                if (this.UseFile && string.IsNullOrEmpty(this.TargetProgramActiveFile)) return false;
                if (this.UseFile && !File.Exists(this.selfActiveFile)) File.Create(this.selfActiveFile).Dispose();
                WriteActiveFile();
                if (dogDoor == null)
                {
                    dogDoor = new Timer();
                }
                dogDoor.Interval = 10 * 1000;
                dogDoor.AutoReset = false;
                // Removing the handler before adding it keeps repeated calls from attaching it
                // twice.
                dogDoor.Elapsed -= dogDoor_Elapsed;
                dogDoor.Elapsed += dogDoor_Elapsed;
                dogDoor.Start();
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                System.Threading.Monitor.Exit(locker);
            }
        }
        /// <summary>
        /// Returns success when the target already runs. Otherwise it launches the target through
        /// the shell with the "runas" verb, which asks for elevation, waits 3 s and reports success
        /// if the process has not exited. A declined prompt makes Process.Start throw, and that
        /// exception becomes the result.
        /// </summary>
        public async Task<CommonExecuteResult> StartWatchDogFromUi()
        {
            if (!startLocker.Wait(0))
            {
                return new CommonExecuteResult(new Exception("看门狗正在启动"));
            }
            try
            {
                System.Diagnostics.Process[] pro = System.Diagnostics.Process.GetProcessesByName(TargetProgram);
                if (pro.Length > 0)
                {
                    return CommonExecuteResult.Success;
                }
                else
                {
                    var info = new System.Diagnostics.ProcessStartInfo(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, TargetProgram + ".exe"))
                    {
                        UseShellExecute = true,
                        Verb = "runas"
                    };
                    System.Diagnostics.Process process = System.Diagnostics.Process.Start(info);
                    await Task.Delay(3000);
                    return new CommonExecuteResult() { IsSuccess = !process.HasExited, InnerException = new Exception($"等待3s后未能启动看门狗，请手动启动{TargetProgram}") };
                }
            }
            catch (Exception ex)
            {
                return new CommonExecuteResult(ex);
            }
            finally
            {
                startLocker.Release();
            }
        }



        /// <summary>
        /// Refreshes the own activity file before checking the target. A target killed here is
        /// started again by a later tick, which finds no process. The finally block rearms the
        /// timer even after an exception.
        /// </summary>
        private void dogDoor_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                WriteActiveFile();
                System.Diagnostics.Process[] pro = System.Diagnostics.Process.GetProcessesByName(TargetProgram);
                if (pro.Length == 0)
                {
                    StartProgram();
                }
                else
                {
                    if (IsProgramNoActivityForWhile())
                    {
                        AppTool.killApp(TargetProgram);
                    }

                    AppTool.killApp("WerFault");
                }
            }
            catch (Exception ex)
            {
                risMsgBroadCastEvent(string.Format("看门狗检查时发生：{0}", ex.Message));
            }
            finally
            {
                dogDoor.Start();
            }
        }

        /// <summary>
        /// ShowWindow with 0 (SW_HIDE) hides this process's console window.
        /// </summary>
        public void HideWindow()
        {
            windowHide = true;
            ShowWindow(GetConsoleWindow(), 0);
        }
    }
}
