using System.Windows.Controls;

namespace MyUiLibrary.CSS
{
    /// <summary>
    /// 开关样式的CheckBox; the pages set only CheckBox's own properties (IsChecked, Content).
    /// </summary>
    public class BulletCheckBox : CheckBox
    {
    }
}
