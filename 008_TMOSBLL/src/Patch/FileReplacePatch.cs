/*
 * Closes any running updater that was started from this program's folder, then copies in the
 * updater shipped with the current version and deletes that version's staging folder. The two
 * steps have separate try blocks, so a failure while closing the process still lets the copy step
 * run.
 */
using AlveTix;
using System;
using System.Diagnostics;
using System.IO;

namespace TMOS_BLL.Patch
{
    /// <summary>
    /// 文件替换补丁
    /// </summary>
    public static class FileReplacePatch
    {
        public static void Patch()
        {
            ReplaceUpdateProcess();
        }

        
        /// <summary>
        /// 关闭更新软件进程，防止被占用
        /// </summary>
        static void ReplaceUpdateProcess()
        {
            //尝试先关闭更新器
            try
            {
                var priList = Process.GetProcessesByName("UPDATE");
                foreach (var item in priList)
                {
                    // Only a process whose executable path is exactly UPDATE.exe in this base
                    // directory is killed; a process with the same name elsewhere is skipped.
                    // Reading MainModule can throw, which lands in the catch below.
                    if (Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UPDATE.exe") == item.MainModule.FileName)
                    {
                        item.Kill();
                        // Waiting for exit keeps the file from still being locked when it is
                        // overwritten below.
                        item.WaitForExit();
                        item.Close();
                    }
                }

            }
            catch (Exception)
            {
                Console.WriteLine("关闭后，请手动执行TMOS_PATCH.exe");
                Console.ReadKey();
            }
            try
            {
                if (FileHelper.ReadString(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "版本信息.txt"),
                 out string vinfo, out _))
                {
                    string[] versionInfo = vinfo.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    // The file needs at least two non-empty lines; the first one names the
                    // subfolder under TMOSUpdateFiles that holds this version's files.
                    if (versionInfo.Length < 2)
                    {
                        return;
                    }

                    var up = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TMOSUpdateFiles", versionInfo[0]);

                    var oldUpdateEXE = Path.Combine(up, "UPDATE.exe");
                    var currentUpdateEXE = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UPDATE.exe");
                    if (File.Exists(oldUpdateEXE))
                    {
                        File.Copy(oldUpdateEXE, currentUpdateEXE, true);
                    }
                    // The whole staging folder is removed after the copy, whether or not it held
                    // an UPDATE.exe.
                    Directory.Delete(up, true);
                }
            }
            catch (Exception)
            {
                Console.WriteLine("关闭后，请手动执行TMOS_PATCH.exe");
            }

        }
    }
}
