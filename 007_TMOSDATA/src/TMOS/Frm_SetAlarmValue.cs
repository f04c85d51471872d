/*
 * Code-built window in two halves over a SetAlarmValueBLL made from the given project and task.
 * The left half lists alarm definitions read-only, with a row of bound edit boxes and Add and
 * Delete buttons. The right half shows each point's bindings with tick boxes, plus three combos
 * that pick the first- to third-level definitions. Every control binds by property name to the BLL
 * as DataContext. The buttons call BLL methods without arguments, so the BLL's current selections
 * and field values decide what they act on.
 */
using QuariLor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;
using static TMOS_DATA.Page.PageControls;

namespace TMOS
{
    /// <summary>
    /// 设置预警值：the alarm definitions of the project (add, delete; the limits edited below the
    /// list) and, per point of the task, which definition is its first, second and third level
    /// (the ticked points are bound to the three chosen definitions, to the third for all three,
    /// or unbound), over SetAlarmValueBLL.
    /// </summary>
    public class Frm_SetAlarmValue : Window
    {
        public SetAlarmValueBLL BLL { get; }

        public Frm_SetAlarmValue(TMOSProject project, TMOSTask task)
        {
            BLL = new SetAlarmValueBLL(project, task);
            DataContext = BLL;
            Title = FormatHelper.GetWord("SetAlarmValue");
            Width = 1000;
            Height = 600;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Selecting a row writes it to SelectAlarmValue two-way.
            var alarms = new DataGrid { AutoGenerateColumns = false, IsReadOnly = true, Margin = new Thickness(4) };
            alarms.Columns.Add(column(nameof(AlarmValue.ALarmValueName)));
            // The six limit columns use AlarmValue property names as both binding path and label
            // key.
            foreach (var name in new[] { nameof(AlarmValue.This_rN), nameof(AlarmValue.This_rE), nameof(AlarmValue.This_rZ), nameof(AlarmValue.Ac_rN), nameof(AlarmValue.Ac_rE), nameof(AlarmValue.Ac_rZ) })
                alarms.Columns.Add(column(name));
            alarms.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(SetAlarmValueBLL.AlarmList)));
            alarms.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(SetAlarmValueBLL.SelectAlarmValue)) { Mode = BindingMode.TwoWay });

            var edit = new WrapPanel { Margin = new Thickness(4) };
            // These boxes bind to the BLL's own properties of the same names, not to the row
            // selected in the list.
            foreach (var name in new[] { nameof(SetAlarmValueBLL.ALarmValueName), nameof(SetAlarmValueBLL.This_rN), nameof(SetAlarmValueBLL.This_rE), nameof(SetAlarmValueBLL.This_rZ), nameof(SetAlarmValueBLL.Ac_rN), nameof(SetAlarmValueBLL.Ac_rE), nameof(SetAlarmValueBLL.Ac_rZ) })
            {
                edit.Children.Add(new TextBlock { Text = FormatHelper.GetWord(name), Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center });
                var box = new TextBox { Width = 70, Margin = new Thickness(4) };
                box.SetBinding(TextBox.TextProperty, new Binding(name) { Mode = BindingMode.TwoWay });
                edit.Children.Add(box);
            }
            edit.Children.Add(WordButton("Add", () => BLL.Add()));
            edit.Children.Add(WordButton("Delete", () => BLL.Delete()));

            // Only the tick column is editable, and CanUserAddRows false keeps the blank new-item
            // row out.
            var points = new DataGrid { AutoGenerateColumns = false, Margin = new Thickness(4), CanUserAddRows = false };
            // The PropertyChanged trigger writes IsChoosed on each tick instead of waiting for the
            // cell to be left.
            points.Columns.Add(new DataGridCheckBoxColumn { Header = "", Binding = new Binding(nameof(PointAlarmValue.IsChoosed)) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged } });
            foreach (var name in new[] { nameof(PointAlarmValue.POINT_NAME), nameof(PointAlarmValue.FirstAlarmName), nameof(PointAlarmValue.SecondAlarmName), nameof(PointAlarmValue.ThirdAlarmName) })
                points.Columns.Add(column(name, true));
            points.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(SetAlarmValueBLL.PAlarmList)));

            var bind = new WrapPanel { Margin = new Thickness(4) };
            foreach (var name in new[] { nameof(SetAlarmValueBLL.SelectFirstAlarmValue), nameof(SetAlarmValueBLL.SelectSecondAlarmValue), nameof(SetAlarmValueBLL.SelectThridAlarmValue) })
            {
                bind.Children.Add(new TextBlock { Text = FormatHelper.GetWord(name), Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center });
                // Each combo lists every definition by name and writes the choice to the BLL's
                // first, second or third selected definition.
                var box = new ComboBox { Width = 100, Margin = new Thickness(4), DisplayMemberPath = nameof(AlarmValue.ALarmValueName) };
                box.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(SetAlarmValueBLL.AlarmList)));
                box.SetBinding(Selector.SelectedItemProperty, new Binding(name) { Mode = BindingMode.TwoWay });
                bind.Children.Add(box);
            }
            var all = new CheckBox { Content = FormatHelper.GetWord("SelectAll"), Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };
            // Select-all passes the box's state once per click. The box is not bound, so it does
            // not follow individual ticks.
            all.Click += (s, e) => BLL.SelectAll(all.IsChecked == true);
            bind.Children.Add(all);
            bind.Children.Add(WordButton("Binding", () => BLL.Binding()));
            bind.Children.Add(WordButton("BindAsThrid", () => BLL.BindAsThrid()));
            bind.Children.Add(WordButton("CancelBinding", () => BLL.CancelBinding()));

            var left = new DockPanel();
            // The bottom-docked panels are added before the grids so each grid takes the remaining
            // space.
            DockPanel.SetDock(edit, Dock.Bottom);
            left.Children.Add(edit);
            left.Children.Add(alarms);
            var right = new DockPanel();
            DockPanel.SetDock(bind, Dock.Bottom);
            right.Children.Add(bind);
            right.Children.Add(points);
            var grid = new Grid();
            // Two default star columns split the width equally. The left half stays in column 0 by
            // default.
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.Children.Add(left);
            Grid.SetColumn(right, 1);
            grid.Children.Add(right);
            Content = grid;
        }

        /// <summary>
        /// The header is the localised word for the property name and the binding path is the name
        /// itself, so nameof keeps them in step.
        /// </summary>
        private static DataGridTextColumn column(string name, bool readOnly = false)
        {
            return new DataGridTextColumn { Header = FormatHelper.GetWord(name), Binding = new Binding(name), IsReadOnly = readOnly };
        }
    }
}
