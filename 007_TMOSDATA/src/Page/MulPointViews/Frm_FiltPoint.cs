/*
 * A small code-built dialog whose combo box lists the BLL's alarm names and writes the chosen one
 * back. OK only closes the dialog with a true result; the filtering is left to the caller.
 */
using QuariLor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using TMOS_BLL.DataBrowseBLL;

namespace TMOS_DATA.Page.MulPointViews
{
    /// <summary>
    /// 区间筛选：the alarm level whose limits pick the points (ReportBLL.AlarmName, one of
    /// AlarmNames); OK closes with DialogResult true and the report then runs ReportBLL.FiltPoint.
    /// </summary>
    public class Frm_FiltPoint : Window
    {
        public ReportBLL BLL { get; }

        public Frm_FiltPoint(ReportBLL bll)
        {
            BLL = bll;
            DataContext = bll;
            Title = FormatHelper.GetWord("FiltPoint");
            Width = 300;
            // The width is fixed and the height follows the stacked label, combo and button.
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var level = new ComboBox { Margin = new Thickness(4) };
            level.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(ReportBLL.AlarmNames)));
            // The choice reaches AlarmName as soon as the selection changes, even if the dialog is
            // then closed without OK.
            level.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(ReportBLL.AlarmName)) { Mode = BindingMode.TwoWay });
            var ok = new Button { Content = FormatHelper.GetWord("OK"), Margin = new Thickness(4), Padding = new Thickness(12, 2, 12, 2), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true };
            // Setting DialogResult closes a modal window and makes ShowDialog return true.
            ok.Click += (s, e) => DialogResult = true;
            var panel = new StackPanel { Margin = new Thickness(4) };
            panel.Children.Add(new TextBlock { Text = FormatHelper.GetWord("AlarmLevel"), Margin = new Thickness(4, 4, 4, 0) });
            panel.Children.Add(level);
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
