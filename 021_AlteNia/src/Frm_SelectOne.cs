/*
 * Modal window with a combo box and an OK button; OK stores the chosen item in Selection and
 * closes the window with DialogResult true.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace AlteNia
{
    /// <summary>
    /// 从给定的选项中选择一项的对话框，确定后 Selection 为所选项
    /// </summary>
    public class Frm_SelectOne : Window
    {
        private readonly ComboBox cmb_items = new ComboBox { Margin = new Thickness(0, 0, 0, 10) };

        /// <summary>
        /// 所选的项
        /// </summary>
        public object Selection { get; private set; }

        public Frm_SelectOne(IEnumerable items)
        {
            Title = "选择";
            Width = 260;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            cmb_items.ItemsSource = items;
            // The first item is preselected; an empty list leaves nothing selected.
            cmb_items.SelectedIndex = 0;
            var btn_ok = new Button { Content = "确定", Width = 70, HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true };
            btn_ok.Click += (s, e) =>
            {
                // With nothing selected, OK does nothing and the window stays open. Closing the
                // window any other way leaves Selection null.
                if (cmb_items.SelectedItem == null)
                {
                    return;
                }
                Selection = cmb_items.SelectedItem;
                // Setting DialogResult closes the window; WPF throws if the window was not opened
                // with ShowDialog.
                DialogResult = true;
            };
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(cmb_items);
            panel.Children.Add(btn_ok);
            Content = panel;
        }
    }
}
