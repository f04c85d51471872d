/*
 * Fixed-layout structure carrying a password, an IP and a port for native interop; both byte
 * arrays are marshalled inline at 10 and 20 bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace AlveTix.GalrerenComunication.CAN
{
    /// <summary>
    /// 更改对方板卡IP和端口的结构
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CHGDESIPANDPORT
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public Byte[] szpwd;//连接对方板卡的密码
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public Byte[] szdesip;//对方板卡的IP
        public Int32 desport;//对方板卡的端口号

        /// <summary>
        /// A new struct holds null arrays, so this gives them the lengths declared by SizeConst.
        /// </summary>
        public void Init()
        {
            szpwd = new Byte[10];
            szdesip = new Byte[20];
        }
    }
}
