/*
 * Sets the time format and both date formats of the system default locale through kernel32's
 * SetLocaleInfoA. Time becomes HH:mm:ss, and the short and long dates become yyyy/MM/dd. The
 * change is made to the locale setting itself, not to this process's culture objects.
 */
using System;
using System.Runtime.InteropServices;

namespace AlveTix.OtherModel.APPTool
{
    /// <summary>
    /// 更改系统显示样式
    /// 
    /// 优于C#类型修改模式，主要涉及到DataTable中数据为时间类型不能改格式
    /// </summary>
    public class SysTimeFormatSet
    {
        /// <summary>
        /// LCTYPE values from the Win32 locale API that select the long date, short date and time
        /// formats.
        /// </summary>
        public const int LOCALE_SLONGDATE = 0x20;
        public const int LOCALE_SSHORTDATE = 0x1F;
        public const int LOCALE_STIME = 0x1003;

        [DllImport("kernel32.dll")]
        public static extern int GetSystemDefaultLCID();

        [DllImport("kernel32.dll", EntryPoint = "SetLocaleInfoA")]
        public static extern int SetLocaleInfo(int Locale, int dateType, string dateData);
        /// <summary>
        /// 修改系统时间格式及显示样式
        /// </summary>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        public static bool DateTimeFormating(out string errorMsg)
        {
            try
            {
                // errorMsg and the returned bool reflect only exceptions. The int results of
                // SetLocaleInfo are not inspected.
                int lcid = GetSystemDefaultLCID();
                SetLocaleInfo(lcid, LOCALE_STIME, "HH:mm:ss");
                SetLocaleInfo(lcid, LOCALE_SSHORTDATE, "yyyy/MM/dd");
                SetLocaleInfo(lcid, LOCALE_SLONGDATE, "yyyy/MM/dd");
                errorMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
                return false;
            }
        }
    }
}
