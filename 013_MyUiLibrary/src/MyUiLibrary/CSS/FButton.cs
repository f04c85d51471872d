using System.Windows.Controls;

namespace MyUiLibrary.CSS
{
    /// <summary>
    /// 扁平样式的按钮; the pages set only Button's own properties (Content, Click).
    /// </summary>
    public class FButton : Button
    {
    }
}
