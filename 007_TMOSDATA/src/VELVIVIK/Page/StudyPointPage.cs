/*
 * Builds a study point editor entirely in code: a read-only grid of SpBLL.StudyPoints fills the
 * page, with a wrapping panel of text boxes, two flag checkboxes, a reflector picker and four
 * buttons beneath it. The grid selection and the editor fields are bound two-way to SpBLL, which
 * is the page's DataContext. The reflector picker binds to ReflectorBLL instead. Button handlers
 * call SpBLL directly and show ErrorMessage from any result that did not succeed.
 */
using QuariLor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using TMOS_BLL;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using static TMOS_DATA.Page.PageControls;

namespace VELVIVIK.Page
{
    /// <summary>
    /// 测点管理页（Frm_StudyPoint 的内容）：the study points of SpBLL's project; the selected
    /// point's name, coordinates, remark and control-point flags are edited below the list and
    /// saved, new points are added with the chosen reflector of ReflectorBLL, selected points
    /// deleted.
    /// </summary>
    public class StudyPointPage : UserControl
    {
        public SpBLL SpBLL { get; }

        public ReflectorBLL ReflectorBLL { get; }

        public StudyPointPage(SpBLL spBLL, ReflectorBLL reflectorBLL)
        {
            SpBLL = spBLL;
            ReflectorBLL = reflectorBLL;
            DataContext = spBLL;
            // ReflectorBLL.Refresh runs once, while the page is built. The picker then shows
            // whatever Reflectors holds, and nothing on this page calls Refresh again.
            ReflectorBLL.Refresh();

            var points = new DataGrid { AutoGenerateColumns = false, IsReadOnly = true, Margin = new Thickness(4) };
            // Columns are named through nameof on StudyPoint properties, so renaming a property
            // also renames its binding path. Each header comes from FormatHelper.GetWord given the
            // same name.
            foreach (var name in new[] { nameof(StudyPoint.POINT_NAME), nameof(StudyPoint.N), nameof(StudyPoint.E), nameof(StudyPoint.Z), nameof(StudyPoint.IsControlPoint) })
                points.Columns.Add(new DataGridTextColumn { Header = FormatHelper.GetWord(name), Binding = new Binding(name) });
            points.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(SpBLL.StudyPoints)));
            // Because SelectedItem is bound two-way, clicking a row sets SpBLL.SelectSp, which the
            // Delete handler tests. A value assigned to SelectSp also moves the grid's selection.
            points.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(SpBLL.SelectSp)) { Mode = BindingMode.TwoWay });

            var edit = new WrapPanel { Margin = new Thickness(4) };
            foreach (var name in new[] { nameof(SpBLL.SpName), nameof(SpBLL.N), nameof(SpBLL.E), nameof(SpBLL.Z), nameof(SpBLL.Remark) })
            {
                edit.Children.Add(new TextBlock { Text = FormatHelper.GetWord(name), Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center });
                var box = new TextBox { Width = 90, Margin = new Thickness(4) };
                // TextBox.Text bindings update on LostFocus by default, so a typed value reaches
                // SpBLL when the box loses focus, not on every keystroke.
                box.SetBinding(TextBox.TextProperty, new Binding(name) { Mode = BindingMode.TwoWay });
                edit.Children.Add(box);
            }
            foreach (var name in new[] { nameof(SpBLL.IsControlPoint), nameof(SpBLL.IsVerControlPoint) })
            {
                var check = new CheckBox { Content = FormatHelper.GetWord(name), Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };
                check.SetBinding(ToggleButton.IsCheckedProperty, new Binding(name) { Mode = BindingMode.TwoWay });
                edit.Children.Add(check);
            }
            // Setting DataContext on the combo box overrides the inherited SpBLL, so its two
            // bindings resolve on ReflectorBLL. Items are shown by their ReflectorDefine.NAME
            // value.
            var reflector = new ComboBox { Width = 120, Margin = new Thickness(4), DataContext = reflectorBLL, DisplayMemberPath = nameof(TsControlor.Model.ReflectorDefine.NAME) };
            reflector.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(ReflectorBLL.Reflectors)));
            reflector.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(ReflectorBLL.SelectRefl)) { Mode = BindingMode.TwoWay });
            edit.Children.Add(reflector);

            var add = WordButton("Add");
            add.Click += (s, e) =>
            {
                // The new point goes into SpBLL.CurrentProject with the reflector picked at click
                // time. Only a failed result produces a message; success is silent.
                var res = SpBLL.AddSp(SpBLL.CurrentProject, ReflectorBLL.SelectRefl);
                if (!res.IsSuccess)
                    MessageBox.Show(res.ErrorMessage);
            };
            var save = WordButton("Save");
            save.Click += async (s, e) =>
            {
                // Awaiting keeps the UI thread free during the save. The error box appears only
                // after UpDataSp has finished without success.
                var res = await SpBLL.UpDataSp();
                if (!res.IsSuccess)
                    MessageBox.Show(res.ErrorMessage);
            };
            var delete = WordButton("Delete");
            delete.Click += (s, e) =>
            {
                // The && stops at a null SelectSp, so no confirmation dialog opens when nothing is
                // selected.
                if (SpBLL.SelectSp != null && MessageBox.Show(FormatHelper.GetWord("ConfirmDelete"), FormatHelper.GetWord("Tips"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    SpBLL.DeleteSelectedSp();
            };
            var refresh = WordButton("Refresh");
            refresh.Click += (s, e) => SpBLL.Refresh(true);
            edit.Children.Add(add);
            edit.Children.Add(save);
            edit.Children.Add(delete);
            edit.Children.Add(refresh);

            var panel = new DockPanel();
            // The edit panel is added first and docked to the bottom. DockPanel's last child, the
            // grid, then fills the remaining space, so the order of the two Add calls matters.
            DockPanel.SetDock(edit, Dock.Bottom);
            panel.Children.Add(edit);
            panel.Children.Add(points);
            Content = panel;
        }
    }
}
