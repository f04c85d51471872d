/*
 * Walks a WPF logical tree from the given root and subscribes one MouseEnter handler to every
 * FrameworkElement that has a ToolTip, so that tip can be shown somewhere else.
 */
using System.Windows;
using System.Windows.Input;

namespace AlveTix.WPFSource
{
    /// <summary>
    /// WPF界面辅助
    /// </summary>
    public static class WPF_STYLE
    {
        /// <summary>
        /// 给界面内所有带提示(ToolTip)的元素挂上鼠标进入事件，用于在别处显示提示内容
        /// </summary>
        public static void SetTipsDisplay(object content, MouseEventHandler showTips)
        {
            if (content is FrameworkElement element && element.ToolTip != null)
            {
                element.MouseEnter += showTips;
            }
            // The walk continues below elements that got the handler. Children that are not
            // DependencyObjects, such as plain strings, end the descent. Each call adds another
            // subscription to elements that already have one.
            if (content is DependencyObject parent)
            {
                foreach (object child in LogicalTreeHelper.GetChildren(parent))
                {
                    SetTipsDisplay(child, showTips);
                }
            }
        }
    }
}
