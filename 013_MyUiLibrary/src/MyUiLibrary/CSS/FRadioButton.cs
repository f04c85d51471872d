using System.Windows.Controls;

namespace MyUiLibrary.CSS
{
    /// <summary>
    /// 扁平样式的单选按钮; the pages set only RadioButton's own properties (GroupName, IsChecked, Click).
    /// </summary>
    public class FRadioButton : RadioButton
    {
    }
}
