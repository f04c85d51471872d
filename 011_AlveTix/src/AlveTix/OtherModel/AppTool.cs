/*
 * Static helpers for Windows processes and the registry. They switch start-at-logon for the entry
 * assembly through the current user's Run key, launch Registry Editor elevated with a key path,
 * and open Explorer with a file selected. They also check for a process started from this
 * application's folder and kill processes by name.
 */
using System;
using AlveTix.GalrerenComunication;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using QuariLor;
using AlveTix.OtherModel;
using System.Net.Sockets;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace AlveTix.OtherModel
{
    public class AppTool
    {

        /// <summary>
        /// Enabling writes a value named after the entry assembly, holding its full path, under
        /// HKCU Run. Disabling deletes that value, and a missing value is not an error. Both return
        /// the key path on success or the caught exception. If OpenSubKey finds no key, it returns
        /// null, and the resulting exception becomes the failed result.
        /// </summary>
        public static CommonExecuteResult<string> SetAutoBootStatu(bool isAutoBoot)
        {
            string path ="SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
            string assemblyName = Assembly.GetEntryAssembly().GetName().Name;
            string path2 = Assembly.GetEntryAssembly().Location;
            if (isAutoBoot)
            {
                try
                {
                    using (RegistryKey regk = Registry.CurrentUser.OpenSubKey(path, true))
                    {
                        regk.SetValue(assemblyName, path2);
                    }
                    return new CommonExecuteResult<string>(path);
                }
                catch (Exception ex)
                {
                    return new CommonExecuteResult<string>(ex);
                }
            }
            try
            {
                using (RegistryKey regk2 = Registry.CurrentUser.OpenSubKey(path, true))
                {
                    regk2.DeleteValue(assemblyName, false);
                }
                return new CommonExecuteResult<string>(path);
            }
            catch (Exception ex2)
            {
                return new CommonExecuteResult<string>(ex2);
            }
        }

        public static void OpenRegistryAtKey(string registryPath)
        {

            // Callers pass a path relative to HKEY_CURRENT_USER; the root name is added here.
            registryPath = "HKEY_CURRENT_USER\\" + registryPath; 

            try
            {

                if (!registryPath.StartsWith("HKEY_", StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException("注册表路径必须以 HKEY_ 开头", nameof(registryPath));
                }


                string arguments = $"/g \"{registryPath}\"";


                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = "regedit.exe",
                    Arguments = arguments,
                    UseShellExecute = true,
                    Verb = "runas"
                };

                // 启动注册表编辑器
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                // Failures, including a refused elevation prompt, are only written to the console;
                // the caller gets no result.
                Console.WriteLine($"打开注册表编辑器时发生错误: {ex.Message}");
            }
        }

        public static void OpenDir(string fileName) {
            // The /select switch opens the containing folder with the file highlighted. The quotes
            // keep paths with spaces intact.
            Process.Start("explorer.exe ", "/select,\"" + fileName + "\"");
        }

        /// <summary>
        /// AppName is given without ".exe". A process counts only when its main module path equals
        /// the startup folder plus the name with an exact, case-sensitive string comparison, so the
        /// same program started from another folder is not counted.
        /// </summary>
        public static bool IsAppRunning(string AppName)
        {
            var app = AppName + ".exe";
            var path = Path.Combine(Application.StartupPath,app);
            var allProcess = Process.GetProcessesByName(AppName);
            foreach (var item in allProcess)
            {
                if (path == item.MainModule.FileName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// AppName is given without ".exe". Failures on one process are ignored, so the remaining
        /// processes are still tried.
        /// </summary>
        public static void killApp(string AppName)
        {
            var allProcess = Process.GetProcessesByName(AppName);
            foreach (var item in allProcess)
            {
                try
                {
                    item.Kill();
                }
                catch
                {
                }
            }
        }

    }
}
