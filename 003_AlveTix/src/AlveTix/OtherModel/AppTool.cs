/*
 * Helpers for the running Windows program: switching its auto-start entry in the current user's
 * Run registry key, and opening the registry editor or Explorer at a location. They also find,
 * kill and start processes. Registry and start failures come back as CommonExecuteResult errors
 * instead of exceptions, while OpenRegistryAtKey only writes them to the console. Process lookup
 * by name also covers Mono on Unix, where a managed program appears under the runtime's process
 * name.
 */
using Microsoft.Win32;

using QuariLor;

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace AlveTix.OtherModel
{
    public class AppTool
    {
        /// <summary>
        /// 设置开机自启动
        /// </summary>
        /// <param name="isAutoBoot"></param>
        /// <returns>开机启动项所在的注册表路径</returns> 
        public static CommonExecuteResult<string> SetAutoBootStatu(bool isAutoBoot)
        {
            // This is the per-user Run key under HKEY_CURRENT_USER. The value name is the entry
            // assembly's name, and its data is that assembly's file path.
            string path = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
             
            string name = Assembly.GetEntryAssembly().GetName().Name; // 获取程序名称（可不写成 .exe）
            string fullPath = Assembly.GetEntryAssembly().Location;
            if (isAutoBoot)
            {
                try
                {
                    // OpenSubKey returns null when the key is missing; the exception this causes
                    // on the next line is caught and returned as the failure.
                    using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(path, true))
                    {
                        rk.SetValue(name, fullPath);
                    }
                    // On success the result carries the key path, a form that OpenRegistryAtKey
                    // accepts.
                    return new CommonExecuteResult<string>(path);
                }
                catch (Exception ex)
                {
                    return new CommonExecuteResult<string>(ex);
                }
            }
            else
            {
                try
                {
                    using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(path, true))
                    {
                        // With false, removing an absent value is not an error, so disabling twice
                        // still succeeds.
                        rk.DeleteValue(name, false);
                    }
                    return new CommonExecuteResult<string>(path);
                }
                catch (Exception ex)
                {
                    return new CommonExecuteResult<string>(ex);
                }
            }

        }

        /// <summary>
        ///  在指定的注册表编辑器路径打开注册表
        /// </summary>
        /// <param name="registryPath">注册表编辑器路径</param>
        public static void OpenRegistryAtKey(string registryPath)
        {
            // The hive prefix is added here, so the HKEY_ check below always passes for calls to
            // this method.
            registryPath = "HKEY_CURRENT_USER\\" + registryPath;
            try
            {
                // 确保路径以 HKEY_ 开头，否则抛出异常
                if (!registryPath.StartsWith("HKEY_", StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException("注册表路径必须以 HKEY_ 开头", nameof(registryPath));
                }

                // 构建 regedit.exe 的命令行参数
                string arguments = $"/g \"{registryPath.Replace("\"", string.Empty)}\"";

                // 创建 ProcessStartInfo 实例
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = "regedit.exe",
                    Arguments = arguments,
                    UseShellExecute = true,
                    Verb = "runas" // 以管理员身份运行
                };

                // 启动 regedit.exe
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                // Any failure, including a declined elevation prompt, is only written to the
                // console; the caller gets nothing back.
                Console.WriteLine("打开注册表编辑器时发生错误: " + ex.Message);
            }
        }

        /// <summary>
        /// 打开文件夹，若传入的是一个文件，则打开文件的目录，并选中文件
        /// </summary>
        public static void OpenDir(string fileName)
        {
            // Quotes are removed and null becomes empty, so the argument stays a single quoted
            // path after /select.
            Process.Start("explorer.exe ", "/select,\"" + (fileName ?? string.Empty).Replace("\"", string.Empty) + "\"");

        }

        /// <summary>
        /// 判断一个应用程序是否在运行
        /// </summary>
        /// <param name="AppName"></param>
        /// <returns></returns>
        public static bool IsAppRunning(string AppName)
        {
            var appName = AppName + ".exe";
            // Uses the framework lookup directly, so the Mono command-line matching of
            // GetProcessesByName below is not applied here.
            Process[] processes = Process.GetProcessesByName(AppName);
            // 如果返回的数组长度为0，则程序未运行
            return processes.Length > 0;

        }

        /// <summary>
        /// The processes named AppName (without ".exe"). Under Mono a program lists as "mono-sgen":
        /// there the mono-sgen processes whose command line runs AppName.exe are added.
        /// </summary>
        public static Process[] GetProcessesByName(string AppName)
        {
            Process[] processes = Process.GetProcessesByName(AppName);
            // Off Unix, the framework lookup is the whole answer.
            if (Environment.OSVersion.Platform != PlatformID.Unix) return processes;
            return processes.Concat(Process.GetProcessesByName("mono-sgen").Where(p =>
            {
                try
                {
                    // The arguments separated by '\0', e.g. "mono\0/opt/bin/COM-TCPC.exe\0".
                    return File.ReadAllText("/proc/" + p.Id + "/cmdline").Split('\0')
                        .Any(arg => string.Equals(Path.GetFileName(arg), AppName + ".exe", StringComparison.OrdinalIgnoreCase));
                }
                catch (IOException)
                {
                    return false;//已退出
                }
            })).ToArray();
        }

        /// <summary>
        /// 杀死指定名称的应用程序
        /// </summary>
        /// <param name="AppName"></param>
        public static void killApp(string AppName)
        {
            // 获取所有名为AppName.exe的进程
            Process[] processes = GetProcessesByName(AppName);

            // 遍历所有找到的进程
            foreach (Process process in processes)
            {
                // Errors are swallowed per process, for example one that has already exited, so
                // the remaining matches are still killed.
                try
                {
                    // 尝试终止进程
                    process.Kill();
                    
                }
                catch
                {
                    
                }
            }
        }
        /// <summary>
        /// 调用系统应用程序
        /// </summary>
        /// <param name="appFullName">应用程序完整路径</param>
        public static CommonExecuteResult StartApp(string appFullName)
        {
            // Only the file name is set, with no arguments or working directory. Start failures
            // such as a missing file come back as the result's exception.
            Process pro = new Process();
            pro.StartInfo.FileName = appFullName;
            try
            {
                pro.Start();
                return CommonExecuteResult.Success;
            }
            catch (Exception ex)
            {
                
                return new CommonExecuteResult(ex);
            }
        }

    }
}
