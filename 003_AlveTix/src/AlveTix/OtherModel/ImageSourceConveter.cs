/*
 * Converts a GDI+ Bitmap or an Icon into a WPF BitmapSource by way of a GDI bitmap handle. Any
 * failure yields null instead of an exception.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;

namespace AlveTix.OtherModel
{
    public static class ImageSourceConveter
    {
        /// <summary>
        /// Frees the GDI bitmap handle that GetHbitmap creates.
        /// </summary>
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);

        /// <summary>        
        /// GDI+ Bitmap  转化为 WPF BitmapSource        
        /// </summary>        
        public static BitmapSource ChangeBitmapToBitmapSource(this Bitmap bmp)
        {
            BitmapSource bs;
            IntPtr ptr = IntPtr.Zero;
            try
            {
                // GetHbitmap allocates a new GDI object that must be deleted. The finally block
                // deletes it whether or not the WPF copy was created.
                ptr = bmp.GetHbitmap();
                bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                                        ptr,
                                        IntPtr.Zero,
                                        Int32Rect.Empty,
                                        System.Windows.Media
                        .Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            catch
            {
                bs = null;
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                    DeleteObject(ptr);
            }
            return bs;
        }
        /// <summary>        
        /// GDI+ Bitmap  转化为 WPF BitmapSource        
        /// </summary>        
        public static BitmapSource ChangeBitmapToBitmapSource(this Icon bmp)
        {
            try
            {
                // Converts the icon to a Bitmap and reuses the Bitmap overload. Null results from
                // either step come back as null.
                return bmp.ToBitmap().ChangeBitmapToBitmapSource();
            }
            catch
            {
                return null;
            }
        }
    }
}
