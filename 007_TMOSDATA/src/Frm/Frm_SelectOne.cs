/*
 * Builds a fixed-size list dialog in code over any sequence. Double-clicking an item, clicking OK,
 * or pressing Enter (OK is the default button) closes it with a true result, but only when an item
 * is selected; Selection then holds that item.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace TMOS_DATA.Frm
{
    /// <summary>
    /// 单选窗口：lists the items (shown by DisMem when given); OK with an item chosen closes with
    /// DialogResult true and the item in Selection.
    /// </summary>
    public class Frm_SelectOne : Window
    {
        private readonly ListBox list = new ListBox { Margin = new Thickness(4) };

        public Frm_SelectOne(IEnumerable items)
        {
            Width = 300;
            Height = 400;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            list.ItemsSource = items;
            // A double-click goes through the same check as OK, so a double-click with nothing
            // selected leaves the window open.
            list.MouseDoubleClick += (s, e) => ok();
            var okButton = new Button { Content = QuariLor.FormatHelper.GetWord("OK"), Margin = new Thickness(4), Padding = new Thickness(12, 2, 12, 2), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true };
            okButton.Click += (s, e) => ok();
            var panel = new DockPanel();
            // The button is added before the list because the last child of a DockPanel fills the
            // remaining space.
            DockPanel.SetDock(okButton, Dock.Bottom);
            panel.Children.Add(okButton);
            panel.Children.Add(list);
            Content = panel;
        }

        /// <summary>
        /// 显示的属性名
        /// </summary>
        public string DisMem
        {
            get => list.DisplayMemberPath;
            set => list.DisplayMemberPath = value;
        }

        public object Selection => list.SelectedItem;

        private void ok()
        {
            if (list.SelectedItem == null)
                return;
            // Setting DialogResult on a window shown with ShowDialog closes it and makes
            // ShowDialog return true.
            DialogResult = true;
        }
    }
}
