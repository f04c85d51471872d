/*
 * Console patch runner that calls FileReplacePatch.Patch, then DBPatch.Patch, then clears and
 * saves the OpeningDB setting, and waits for a keypress.
 */
using AlveTix;
using System;
using TMOS_BLL.Patch;

namespace TMOS_PATCH
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("正在执行补丁，请勿关闭！！");
            FileReplacePatch.Patch();
            DBPatch.Patch();
            DBSetting.GetSetting().OpeningDB = string.Empty;
            DBSetting.GetSetting().SaveSetting();
            Console.WriteLine("补丁执行完毕，可以关闭了");
            // Keeps the console open until a key is pressed so the completion message can be read.
            Console.ReadKey();
        }
    }
}
