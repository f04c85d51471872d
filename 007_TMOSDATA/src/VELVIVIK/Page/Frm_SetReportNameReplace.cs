/*
 * Opens a window that edits a task's report point-name replacement rules through
 * SetReportPointNameReplaceBLL. The BLL is the window's DataContext and also supplies the combo
 * box items. The grid lists PointNameResetSettings, and its selection is written back to
 * SelectedPointNameResetSetting. The bottom strip binds SourcePointName and TargetPointName. Add
 * and Delete take no arguments, so they work on the BLL state that these bindings write.
 */
using QuariLor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using TMOS_BLL.DataBrowseBLL.OutputExcel;
using TMOS_DAL.MODEL;
using static TMOS_DATA.Page.PageControls;

namespace VELVIVIK.Page
{
    /// <summary>
    /// 报表点名替换：the task's rules that print a study point under another name in the reports
    /// (source name chosen from the study points, target name typed); add, delete, over
    /// SetReportPointNameReplaceBLL.
    /// </summary>
    public class Frm_SetReportNameReplace : Window
    {
        public SetReportPointNameReplaceBLL BLL { get; }

        public Frm_SetReportNameReplace(TMOSProject project, TMOSTask task)
        {
            // The project comes first: setting Task opens the project's database.
            BLL = new SetReportPointNameReplaceBLL { TMOSProj = project };
            BLL.Task = task;
            DataContext = BLL;
            Title = FormatHelper.GetWord("SetReportPointNameReplace");
            Width = 500;
            Height = 450;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var rules = new DataGrid { AutoGenerateColumns = false, IsReadOnly = true, Margin = new Thickness(4) };
            // The same property name serves both as the binding path and as the GetWord key for
            // the header.
            foreach (var name in new[] { nameof(ReportPointNameReplace.SourcePointName), nameof(ReportPointNameReplace.TargetPointName) })
                rules.Columns.Add(new DataGridTextColumn { Header = FormatHelper.GetWord(name), Binding = new Binding(name) });
            rules.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(SetReportPointNameReplaceBLL.PointNameResetSettings)));
            // TwoWay, so clicking a row writes that rule into SelectedPointNameResetSetting on the
            // BLL.
            rules.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(SetReportPointNameReplaceBLL.SelectedPointNameResetSetting)) { Mode = BindingMode.TwoWay });

            var edit = new WrapPanel { Margin = new Thickness(4) };
            edit.Children.Add(new TextBlock { Text = FormatHelper.GetWord(nameof(SetReportPointNameReplaceBLL.SourcePointName)), Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center });
            // ItemsSource is read once from StudyPointNames here, not bound, so it holds the names
            // present after Task was set above.
            var source = new ComboBox { Width = 100, Margin = new Thickness(4), ItemsSource = BLL.StudyPointNames };
            source.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(SetReportPointNameReplaceBLL.SourcePointName)) { Mode = BindingMode.TwoWay });
            edit.Children.Add(source);
            edit.Children.Add(new TextBlock { Text = FormatHelper.GetWord(nameof(SetReportPointNameReplaceBLL.TargetPointName)), Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center });
            var target = new TextBox { Width = 100, Margin = new Thickness(4) };
            // With the default trigger for TextBox.Text, TargetPointName updates when the box
            // loses focus, not on each keystroke.
            target.SetBinding(TextBox.TextProperty, new Binding(nameof(SetReportPointNameReplaceBLL.TargetPointName)) { Mode = BindingMode.TwoWay });
            edit.Children.Add(target);
            var add = WordButton("Add");
            add.Click += (s, e) => BLL.Add();
            var delete = WordButton("Delete");
            delete.Click += (s, e) => BLL.Delete();
            edit.Children.Add(add);
            edit.Children.Add(delete);

            var panel = new DockPanel();
            // The edit strip is docked at the bottom first; the rules grid, added last, fills the
            // remaining space because LastChildFill defaults to true.
            DockPanel.SetDock(edit, Dock.Bottom);
            panel.Children.Add(edit);
            panel.Children.Add(rules);
            Content = panel;
        }
    }
}
