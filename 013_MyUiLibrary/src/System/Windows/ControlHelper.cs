/*
 * Finds the WPF window behind the foreground window handle, falling back to the application's main
 * window when the handle is zero or is not a WPF window of this process.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace System.Windows
{
    public static class ControlHelper
    {
        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();

        private static Window GetWindowFromHwnd(IntPtr hwnd)
        {
            // FromHwnd returns null for a handle with no HwndSource in this process, such as
            // another application's window.
            HwndSource source = HwndSource.FromHwnd(hwnd);
            if (source == null)
            {
                return null;
            }
            return (Window)source.RootVisual;
        }

        /// <summary>
        /// 获取当前顶层窗口.
        /// </summary>
        /// <returns>顶层窗口.</returns>
        public static Window GetTopWindow()
        {
            IntPtr handle = GetForegroundWindow();

            if (handle != IntPtr.Zero)
            {
                return GetWindowFromHwnd(handle) ?? System.Windows.Application.Current.MainWindow;
            }
            else
            {
                return System.Windows.Application.Current.MainWindow;
            }
        }
    }
}
