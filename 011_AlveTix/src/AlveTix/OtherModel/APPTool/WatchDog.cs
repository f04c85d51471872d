/*
 * Keeps a target program running. A one-shot System.Timers.Timer fires 10 seconds after each start
 * and is restarted when its handler finishes, so checks never overlap. Each check rewrites the
 * watchdog's own activity file. If no process with the target's name exists, it starts the target.
 * If the target exists, it kills the target when it is unresponsive or, in file mode, when its
 * activity file is more than 30 seconds old, and it also kills processes named WerFault. A killed
 * target is restarted by the next check. The constructor reads the target name, its activity file
 * and the file mode from app settings.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using AlveTix.GalrerenComunication;
using QuariLor;

namespace AlveTix.OtherModel.APPTool
{
    public class WatchDog
    {

        #region 私有方法

        /// <summary>
        /// 消息广播事件
        /// </summary>
        public event System.Action<string, object> MsgBroadCastEvent;
        /// <summary>
        /// Handlers receive the message text with this instance as the second argument.
        /// </summary>
        private void risMsgBroadCastEvent(string msg)
        {
            if (MsgBroadCastEvent != null)
            {
                MsgBroadCastEvent(msg, this);
            }
        }

        #endregion

        #region 属性

        public const string SELF_ACTIVE_FILE_EXTENTION = "_self_ActiveFile.txt";

        #endregion

        #region 声明

        /// <summary>
        /// 看门狗启动时，是否隐藏启动日志的窗口
        /// </summary>
        bool windowHide { get; set; } = false;
        /// <summary>
        /// A one-shot timer (AutoReset false) that is reused across StartWatchDog calls.
        /// </summary>
        System.Timers.Timer dogDoor;
        /// <summary>
        /// 是否使用文件检测控制
        /// </summary>
        bool useFile = false;
        /// <summary>
        /// 目标程序名
        /// </summary>
        string targetProgram = string.Empty;
        /// <summary>
        /// 目标程序状态文件
        /// </summary>
        string targetProgramActiveFile = string.Empty;
        /// <summary>
        /// 看门狗自身状态文件
        /// </summary>
        string selfActiveFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Process.GetCurrentProcess().ProcessName.Replace(".exe", "") + SELF_ACTIVE_FILE_EXTENTION);
        /// <summary>
        /// When true, the target's activity file is checked and the watchdog's own activity file is
        /// created if missing.
        /// </summary>
        public bool UseFile { get => useFile; set => useFile = value; }
        public string TargetProgram { get => targetProgram; set => targetProgram = value; }
        public string TargetProgramActiveFile { get => targetProgramActiveFile; set => targetProgramActiveFile = value; }


        [DllImport("kernel32.dll")]
        private static extern IntPtr GetConsoleWindow();


        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        extern static IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "FindWindowEx")]
        extern static IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass,
            string lpszWindow);
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        extern static int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, String lParam);

        [DllImport("User32.dll", EntryPoint = "ShowWindow")]
        extern static bool ShowWindow(IntPtr hWnd, int type);

        /// <summary>
        /// Wait(0) never blocks: a start that overlaps another one returns at once. StartProgram
        /// and StartWatchDogFromUi share this semaphore, so only one of them can be launching the
        /// target at a time.
        /// </summary>
        readonly SemaphoreSlim startLocker = new SemaphoreSlim(1, 1);

        /// <summary>
        /// StartWatchDog uses TryEnter on this lock, so a concurrent call returns false instead of
        /// waiting.
        /// </summary>
        readonly object locker = new object();

        /// <summary>
        /// FileMode.Truncate needs the file to exist; if it is missing, the exception is swallowed
        /// and nothing is written. Each call empties the file and writes one byte, which updates
        /// its last-write time.
        /// </summary>
        private void WriteActiveFile()
        {
            try
            {

                using (FileStream fs = new FileStream(selfActiveFile, FileMode.Truncate, FileAccess.Write))
                {

                    #region 以字节方式写入

                    fs.WriteByte(0x00);

                    #endregion

                }

            }
            catch { };
        }

        #endregion

        /// <summary>
        /// Reads the settings TargetProgram, TargetProgramActiveFile and useFile. A missing or
        /// unparsable useFile leaves file mode off.
        /// </summary>
        public WatchDog()
        {
            TargetProgram = ConfigurationTool.GetAppSetting("TargetProgram");
            TargetProgramActiveFile = ConfigurationTool.GetAppSetting("TargetProgramActiveFile");
            var useFileSetting = ConfigurationTool.GetAppSetting("useFile");
            bool useFileValue;
            if (bool.TryParse(useFileSetting, out useFileValue))
            {
                UseFile = useFileValue;
            }
        }

        /// <summary>
        /// 启动目标程序
        /// </summary>
        private void StartProgram()
        {
            // If another start is in progress, this tick does not launch the target.
            if (!startLocker.Wait(0)) return;
            risMsgBroadCastEvent("启动程序" + DateTime.Now.ToString());
            try
            {
                Process app;
                try
                {
                    // The target is expected as TargetProgram plus ".exe" in this application's
                    // base directory. A launch failure is broadcast through MsgBroadCastEvent, not
                    // thrown.
                    ProcessStartInfo info = new ProcessStartInfo(
                          Path.Combine(AppDomain.CurrentDomain.BaseDirectory, TargetProgram + ".exe"));

                    app = Process.Start(info);
                }
                catch (Exception e)
                {
                    risMsgBroadCastEvent($"启动程序时发生：{e.Message}");
                }
            }
            finally
            {
                startLocker.Release();
            }
           
        }

        /// <summary>
        /// 目标程序是否无操作超过限定时间 
        /// 包括 程序卡死、通过 文件检查 发现截止
        /// </summary>
        /// <returns></returns>
        private bool IsProgramNoActivityForWhile()
        {
            // With no process of that name, the target counts as inactive.
            Process[] process = AppTool.GetProcessesByName(TargetProgram);
            if (process.Count() < 1)
            {
                return true;
            }
            // Only the first process with the name is checked for responsiveness. A process without a
            // main window counts as responding (as Responding answers on Windows; Mono answers false).
            if (process[0].MainWindowHandle != IntPtr.Zero && !process[0].Responding)
            {
                return true;
            }
            bool noActivity = false;
            if (UseFile)
            {
                if (File.Exists(TargetProgramActiveFile))
                {
                    FileInfo fileInfo = new FileInfo(TargetProgramActiveFile);
                    DateTime dt = fileInfo.LastWriteTime;

                    var secondsSinceWrite = (DateTime.Now - dt).TotalSeconds;

                    // Example: a file last written 45 seconds ago gives 45 > 30, so the result is
                    // true. A missing activity file leaves the result false, so it never triggers
                    // a kill.
                    noActivity = secondsSinceWrite > 30;
                }
            }
            
            return noActivity;

        }

        /// <summary>
        /// Hides this process's console window; 0 is the hide command for ShowWindow.
        /// </summary>
        public void HideWindow()
        {
            windowHide = true;
            ShowWindow(GetConsoleWindow(), 0);
        }


        /// <summary>
        /// A handler that is already running when this is called starts the timer again in its
        /// finally block.
        /// </summary>
        public void StopWatchDog()
        {
            if (dogDoor != null)
            {
                dogDoor.Stop();
            }
        }

        /// <summary>
        /// Returns false when another call is in progress, when TargetProgram is empty, when file
        /// mode has no target activity file, or when anything throws. On success the first check
        /// runs 10 seconds later.
        /// </summary>
        public bool StartWatchDog()
        {
            if (!Monitor.TryEnter(locker))
            {
                return false;
            }
            try
            {
                if (string.IsNullOrEmpty(TargetProgram))
                {
                    return false;
                }

                if (UseFile && string.IsNullOrEmpty(TargetProgramActiveFile))
                {
                    return false;
                }

                if (UseFile)
                {
                    if (!File.Exists(selfActiveFile))
                    {
                        // Dispose closes the stream that File.Create returns, so WriteActiveFile
                        // can open the file with Truncate.
                        File.Create(selfActiveFile).Dispose();
                    }
                }

                WriteActiveFile();

                if (dogDoor == null)
                {
                    dogDoor = new System.Timers.Timer();
                }
                dogDoor.Interval = 10 * 1000;
                dogDoor.AutoReset = false;
                // Removing the handler before adding it keeps exactly one subscription, however
                // often StartWatchDog is called.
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
                Monitor.Exit(locker);
            }
        }

        /// <summary>
        /// If the target is already running, this reports success without starting anything.
        /// Otherwise it launches the target elevated through the shell's runas verb, waits 3
        /// seconds and reports success if the process has not exited. Any exception from the
        /// launch, including a refused elevation prompt, comes back as a failed result.
        /// </summary>
        public async Task<CommonExecuteResult> StartWatchDogFromUi()
        {
            if(!startLocker.Wait(0)) return new CommonExecuteResult(new Exception("看门狗正在启动"));

            try
            {
                Process[] runningProcesses = AppTool.GetProcessesByName(TargetProgram);
                if (runningProcesses.Length > 0) return CommonExecuteResult.Success;

                Process process = Process.Start(
                     new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, TargetProgram + ".exe"))
                     {
                         UseShellExecute = true,
                         Verb = "runas"
                     });
                await Task.Delay(3000);
                return new CommonExecuteResult() { IsSuccess = !process.HasExited ,
                    InnerException= new Exception("等待3s后未能启动看门狗，请手动启动"+ TargetProgram),
                };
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
        /// The watchdog's own activity file is written first, so it stays current even if the rest
        /// of the check throws.
        /// </summary>
        private void dogDoor_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                WriteActiveFile();
                Process[] processes = AppTool.GetProcessesByName(TargetProgram);
                if (processes.Length == 0)
                {
                    StartProgram();
                }
                else
                {
                    if (IsProgramNoActivityForWhile())
                    {
                        AppTool.killApp(TargetProgram);
                    }
                    // Processes named WerFault are killed on every check in which the target
                    // exists, whatever its state.
                    AppTool.killApp("WerFault");
                }
            }
            catch (Exception ex)
            {
                risMsgBroadCastEvent($"看门狗检查时发生：{ex.Message}");
            }
            finally
            {
                // The restart in finally keeps checks going after errors. With AutoReset false,
                // the next check runs 10 seconds after this one ends.
                dogDoor.Start();
            }
        }


    }
}
