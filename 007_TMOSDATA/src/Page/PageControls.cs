/*
 * Shared factory for code-built buttons labelled with a localised word; pages import it with using
 * static.
 */
using QuariLor;
using System;
using System.Windows;
using System.Windows.Controls;

namespace TMOS_DATA.Page
{
    /// <summary>
    /// 代码搭建的页面与窗口共用的控件
    /// </summary>
    internal static class PageControls
    {
        /// <summary>
        /// 以词条文字为标题的按钮；给出<paramref name="click"/>时点击即运行它
        /// </summary>
        internal static Button WordButton(string word, Action click = null)
        {
            var b = new Button { Content = FormatHelper.GetWord(word), Margin = new Thickness(4), Padding = new Thickness(8, 2, 8, 2) };
            // Without click, the caller attaches its own handler, as Frm_OrglDataTest does with
            // its Test button.
            if (click != null)
            {
                b.Click += (s, e) => click();
            }
            return b;
        }
    }
}
