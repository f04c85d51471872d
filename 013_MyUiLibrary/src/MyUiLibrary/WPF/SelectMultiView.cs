/*
 * Shows a scrollable vertical list of check boxes, one per added item, and returns the checked
 * items of a requested type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MyUiLibrary.WPF
{
    /// <summary>
    /// 多选列表: one CheckBox per item, the item's text as its content.
    /// </summary>
    public class SelectMultiView : UserControl
    {
        private StackPanel list_Items = new StackPanel() { Orientation = Orientation.Vertical };

        private List<CheckBox> checkBoxes = new List<CheckBox>();

        public SelectMultiView()
        {
            this.Content = new ScrollViewer() { Content = list_Items, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        /// <summary>
        /// 添加可选项，isSelected为初始是否选中
        /// </summary>
        public void AddSelections<T>(IEnumerable<T> items, bool isSelected)
        {
            foreach (var item in items)
            {
                // The item itself is kept in Tag and its ToString text is shown, so items must be
                // non-null. Calling the method again appends new boxes after the existing ones.
                var checkBox = new CheckBox() { Content = item.ToString(), Tag = item, IsChecked = isSelected, Margin = new Thickness(2) };
                checkBoxes.Add(checkBox);
                list_Items.Children.Add(checkBox);
            }
        }

        /// <summary>
        /// 选中的项，按添加的顺序
        /// </summary>
        public List<T> GetSelections<T>()
        {
            // IsChecked is bool?, so only a true check counts. Items that are not of type T are
            // dropped, so adding strings and then asking for int returns an empty list.
            return checkBoxes.Where(c => c.IsChecked == true && c.Tag is T).Select(c => (T)c.Tag).ToList();
        }
    }
}
