/*
 * Turns a System.Drawing bitmap into a WPF cursor: the bitmap's icon handle is wrapped in this
 * SafeHandle and passed to CursorInteropHelper, and when the handle is released DestroyIcon frees
 * the icon.
 */
using System;
using System.Windows.Input;
using System.Windows.Interop;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Permissions;
namespace MyUiLibrary.Model
{
    /// <summary>
    /// 表示鼠标图标
    /// </summary>
    public class BitmapCursor : SafeHandle
    {
        #region DllImport
        [DllImport("user32")]
        private static extern bool DestroyIcon(IntPtr hIcon);
        #endregion 
        public override bool IsInvalid
        {
            // -1 is the marker for no handle; the base constructor starts with it and
            // ReleaseHandle restores it.
            get { return handle == new IntPtr(-1); }
        }
        /// <summary>
        /// 自定义创建鼠标指针
        /// </summary>
        /// <param name="cursorBitmap"></param>
        /// <returns></returns>
        public static Cursor CreateBmpCursor(Bitmap cursorBitmap)
        {
            BitmapCursor safeCursorHandle = new BitmapCursor(cursorBitmap);
            return CursorInteropHelper.Create(safeCursorHandle); 
        }
        protected BitmapCursor(Bitmap cursorBitmap)
            : base((IntPtr)(-1),true)
        {
            handle = cursorBitmap.GetHicon();
        }
        protected override bool ReleaseHandle()
        {
            bool destroyed = DestroyIcon(handle);
            // Resetting marks the handle invalid once the icon is destroyed.
            handle = (IntPtr)(-1);
            return destroyed;
        }
    }
}
