/*
 * Builds a team editor in code, laid out in three columns. The first is a read-only team grid. The
 * middle one holds edit fields, buttons and the selected team's member grid. The last is a
 * fixed-width list of candidate points. Everything binds to the TeamController passed in, which is
 * set as DataContext, and the team grid's selection is bound two-way to SelectTeam. Ticks in the
 * member grid mark members for RemovePoint, while points selected in the candidate list are handed
 * to AddPoint.
 */
using QuariLor;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using static TMOS_DATA.Page.PageControls;

namespace VELVIVIK.Page
{
    /// <summary>
    /// 测量组页（Frm_Team 的内容）：the teams of TeamController's project; the selected team's
    /// name, remark, station and ticked point members are edited on the right; add, delete,
    /// save; the project's points chosen in the list add members, ticked members are removed.
    /// </summary>
    public class TeamPage : UserControl
    {
        public TeamController BLL { get; }

        public TeamPage(TeamController bll)
        {
            BLL = bll;
            DataContext = bll;

            var teams = new DataGrid { AutoGenerateColumns = false, IsReadOnly = true, Margin = new Thickness(4) };
            foreach (var name in new[] { nameof(Team.TEAM_NAME), nameof(Team.REMARK) })
                teams.Columns.Add(new DataGridTextColumn { Header = FormatHelper.GetWord(name), Binding = new Binding(name) });
            teams.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(TeamController.TeamList)));
            // Because the selection is bound two-way, clicking a team sets SelectTeam, which the
            // Delete handler checks for null, and a value assigned to SelectTeam moves the
            // highlighted row.
            teams.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(TeamController.SelectTeam)) { Mode = BindingMode.TwoWay });

            // The grid itself is editable so the tick column can change. The name column is
            // read-only, and CanUserAddRows false keeps the blank new-item row out of the member
            // list.
            var members = new DataGrid { AutoGenerateColumns = false, Margin = new Thickness(4), CanUserAddRows = false };
            // With PropertyChanged, each tick is pushed to IsChoosed at once instead of when the
            // cell edit is committed, so RemoveChoosedPoint reads the boxes as they are shown.
            members.Columns.Add(new DataGridCheckBoxColumn { Header = "", Binding = new Binding(nameof(PointMember.IsChoosed)) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged } });
            members.Columns.Add(new DataGridTextColumn { Header = FormatHelper.GetWord(nameof(PointMember.POINT_NAME)), Binding = new Binding(nameof(PointMember.POINT_NAME)), IsReadOnly = true });
            members.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(TeamController.SelectTeamElements)));

            var edit = new WrapPanel { Margin = new Thickness(4) };
            foreach (var name in new[] { nameof(TeamController.TeamName), nameof(TeamController.Remark) })
            {
                edit.Children.Add(new TextBlock { Text = FormatHelper.GetWord(name), Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center });
                var box = new TextBox { Width = 100, Margin = new Thickness(4) };
                // As with any TextBox.Text binding, the default trigger is LostFocus, so TeamName
                // and Remark change when the box loses focus.
                box.SetBinding(TextBox.TextProperty, new Binding(name) { Mode = BindingMode.TwoWay });
                edit.Children.Add(box);
            }
            edit.Children.Add(new TextBlock { Text = FormatHelper.GetWord("Station"), Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center });
            // No DisplayMemberPath is set, so each station appears as its ToString text.
            var station = new ComboBox { Width = 100, Margin = new Thickness(4) };
            station.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(TeamController.Stations)));
            station.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(TeamController.SelectStation)) { Mode = BindingMode.TwoWay });
            edit.Children.Add(station);

            var add = WordButton("Add");
            // AddTeam is called without reading any result, unlike Save, which reports a failed
            // UpdateTeam.
            add.Click += (s, e) => BLL.AddTeam();
            var delete = WordButton("Delete");
            delete.Click += (s, e) =>
            {
                // When SelectTeam is null, the && short-circuits and no confirmation dialog is
                // shown.
                if (BLL.SelectTeam != null && MessageBox.Show(FormatHelper.GetWord("ConfirmDelete"), FormatHelper.GetWord("Tips"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    BLL.DeleteTeam();
            };
            var save = WordButton("Save");
            save.Click += async (s, e) =>
            {
                var res = await BLL.UpdateTeam();
                if (!res.IsSuccess)
                    MessageBox.Show(res.ErrorMessage);
            };
            edit.Children.Add(add);
            edit.Children.Add(delete);
            edit.Children.Add(save);

            // Extended selection lets Shift and Ctrl pick several candidate points for a single
            // AddPoint call.
            var points = new ListBox { Margin = new Thickness(4), SelectionMode = SelectionMode.Extended, DisplayMemberPath = nameof(PointTeam.POINT_NAME) };
            points.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(TeamController.FiltResult)));
            // SelectedItems is copied into a new list at click time, and Cast expects every item
            // to be a PointTeam. With nothing selected, AddPoint receives an empty list.
            edit.Children.Add(WordButton("AddPoint", () => BLL.AddPoint(points.SelectedItems.Cast<PointTeam>().ToList())));
            // The method group is handed straight to WordButton, so ticked members are removed
            // with no confirmation step.
            edit.Children.Add(WordButton("RemovePoint", BLL.RemoveChoosedPoint));

            var right = new DockPanel();
            // Docked to the top and added first, the edit panel leaves the rest of the middle
            // column to the member grid, the last child.
            DockPanel.SetDock(edit, Dock.Top);
            right.Children.Add(edit);
            right.Children.Add(members);
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            // The first two columns use the default star width and share the remaining space
            // equally. The third is fixed at 150 device-independent units for the point list.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
            // teams gets no Grid.SetColumn call, so it stays in column 0.
            grid.Children.Add(teams);
            Grid.SetColumn(right, 1);
            grid.Children.Add(right);
            Grid.SetColumn(points, 2);
            grid.Children.Add(points);
            Content = grid;
        }
    }
}
