/*
 * Manages a shortcut in the current user's Startup folder so the app starts at sign-in. The
 * shortcut name comes from the entry assembly's name, and EnableAutoStart, DisableAutoStart and
 * ShowShortCut all build the same path, so they agree on which file to create, delete or show.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace QuataLor.OtherModel.APPTool
{

    public static class StartupShortcutManager
    {
        public static void EnableAutoStart()
        {
            // 获取启动文件夹路径
            string startupFolder = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
            
            // 获取应用程序的名称和路径
            string shortcutPath = Path.Combine(startupFolder, Assembly.GetEntryAssembly().GetName().Name + ".lnk");
            // The target assumes the executable sits in the application base directory and is
            // named after the entry assembly.
            string targetPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Assembly.GetEntryAssembly().GetName().Name + ".exe");

            // 检查快捷方式是否存在
            if (!File.Exists(shortcutPath))
            {
                // 创建快捷方式
                // 创建WSH对象
                var wsh = (IWshRuntimeLibrary.WshShell)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
                // The shell is created as a COM object from its CLSID; an existing shortcut is
                // never overwritten, so one pointing at an old location stays until
                // DisableAutoStart removes it.
                IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)wsh.CreateShortcut(shortcutPath);
                shortcut.TargetPath = targetPath;
                // Working directory is the exe's folder, so relative paths resolve as they would
                // when launched from there.
                shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);
                shortcut.Save();
           
            }
        }

        public static void DisableAutoStart()
        {
            // 获取启动文件夹路径
            string startupFolder = Environment.GetFolderPath(Environment.SpecialFolder.Startup);

            // 获取应用程序的名称和路径
            string shortcutPath = Path.Combine(startupFolder, Assembly.GetEntryAssembly().GetName().Name + ".lnk");

            // 检查快捷方式是否存在
            if (File.Exists(shortcutPath))
            {
                // 删除快捷方式
                File.Delete(shortcutPath);
            }
        }
        public static void ShowShortCut()
        {
            // No existence check is made; the path is shown whether or not the shortcut has been
            // created.
            string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), Assembly.GetEntryAssembly().GetName().Name + ".lnk");
            OpenFolderAndSelectFile(filePath);
        }
        public static void OpenFolderAndSelectFile(string filePath)
        {
            // Explorer's /select switch opens the folder with the file highlighted; any failure to
            // launch is only written to the console, not rethrown.
            try
            {
                // 提取文件夹路径
                string folderPath = Path.GetDirectoryName(filePath);
               
                // 构造Process.Start的参数
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = "explorer.exe",
                    Arguments = $"/select,\"{filePath}\"",
                    UseShellExecute = true, // 确保使用系统shell打开文件
                    Verb = "open" // 指定动作为打开
                };
           

                // 启动资源管理器并选中文件
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"打开文件浏览器时发生错误: {ex.Message}");
            }
        }
    }
}
