/*
 * Receives strings that other programs send to a WPF window through the Windows WM_COPYDATA
 * message. The constructor waits for the window's Loaded event, then hooks the window's message
 * procedure. Each WM_COPYDATA message has its byte block copied out, is decoded as UTF-8 and
 * raises WinMsgReceiveEvent.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace AlveTix.GalrerenComunication.Window
{
    /// <summary>
    /// 监听window系统发出的字符消息包,调用该类对象的WinMsgReceiveEvent,获取消息包数据
    /// </summary>
    public class WinMsgReceiver
    {
        private System.Windows.Window Window;
        public WinMsgReceiver(System.Windows.Window window)
        {
            this.Window = window;
            window.Loaded += Window_Loaded;
        }

        public event Action<String> WinMsgReceiveEvent;
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The HwndSource exists only after the window has a native handle, which is why the
            // hook is added on Loaded rather than in the constructor.
            HwndSource source = PresentationSource.FromVisual(Window) as HwndSource;
            source.AddHook(new HwndSourceHook(WndProc));
        }
        /// <summary>
        /// Field order and types match the Win32 COPYDATASTRUCT layout: a pointer-sized value, a
        /// byte count and a data pointer.
        /// </summary>
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct CopyDataStruc
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }
        private const int WM_COPYDATA = 0x004A;
        private const int WM_DATA_TRANSFER = 0x437;
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam,
            ref bool handled)
        {
            if (msg == WM_COPYDATA)
            {
                COPYDATASTRUCT copyData;
                copyData = new COPYDATASTRUCT();

                Type copyDataType;
                copyDataType = copyData.GetType();
                // lParam points to the sender's COPYDATASTRUCT; cbData bytes are copied from
                // lpData into a managed array before the handler returns.
                copyData = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, copyDataType);
                byte[] bytes = new byte[copyData.cbData];
                Marshal.Copy(copyData.lpData, bytes, 0, bytes.Length);
                // The bytes are decoded as UTF-8, so senders must encode the text that way; cbData
                // of zero yields an empty string.
                string msgstr = Encoding.UTF8.GetString(bytes);

                if (WinMsgReceiveEvent != null)
                {
                    WinMsgReceiveEvent(msgstr);
                }
            }
            return hwnd;
        }
    }
}
