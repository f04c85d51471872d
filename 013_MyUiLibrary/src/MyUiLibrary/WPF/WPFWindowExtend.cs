using System.Windows;
using System.Windows.Media;

namespace MyUiLibrary.WPF
{
    public static class WPFWindowExtend
    {
        /// <summary>
        /// 抗锯齿: shapes and images of the element and its children are drawn smoothed, and
        /// layout is rounded to whole pixels so lines stay sharp.
        /// </summary>
        public static void SetRenderMode(this FrameworkElement element)
        {
            RenderOptions.SetEdgeMode(element, EdgeMode.Unspecified);
            RenderOptions.SetBitmapScalingMode(element, BitmapScalingMode.HighQuality);
            TextOptions.SetTextFormattingMode(element, TextFormattingMode.Display);
            element.UseLayoutRounding = true;
        }
    }
}
