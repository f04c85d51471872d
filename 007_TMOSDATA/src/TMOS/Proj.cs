/*
 * Builds the project page in code: a read-only grid of ProjBLL.ProjectList on the left and a
 * 300-pixel form on the right with name and remark boxes and seven action buttons. ProjBLL is also
 * the DataContext, so every string binding path resolves against it. The grid's two-way
 * SelectedItem binding writes SelectProject, and the delete, repair, back-up and restore handlers
 * then read it from the BLL. The asynchronous handlers show ErrorMessage from a failed
 * CommonExecuteResult. The CSV handlers go through RunOnCsvFile, so a file is chosen before the
 * BLL method runs.
 */
using QuariLor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TMOS_BLL.OperationBLL;
using static TMOS_DATA.Page.PageControls;

namespace TMOS
{
    /// <summary>
    /// 项目管理页（Frm_Prject 的内容）：the project list of ProjBLL with the selected project's
    /// name and remark; add, save changes, delete, set as current project, repair, back up to and
    /// restore from a CSV file.
    /// </summary>
    public class Proj : UserControl
    {
        public ProjBLL ProjBLL { get; }

        public Proj(ProjBLL bll)
        {
            ProjBLL = bll;
            // Using the same instance as DataContext makes the paths below (ProjectList,
            // SelectProject, ProjectName, ProjectRemark) bind to bll; nameof keeps those paths in
            // step with property renames.
            DataContext = bll;

            var list = new DataGrid { AutoGenerateColumns = false, IsReadOnly = true, Margin = new Thickness(4) };
            // Column bindings resolve against each row item, a TMOSProject, not against ProjBLL.
            list.Columns.Add(new DataGridTextColumn { Header = FormatHelper.GetWord("ProjectName"), Binding = new Binding(nameof(TMOS_DAL.MODEL.TMOSProject.ProjectName)) });
            list.Columns.Add(new DataGridTextColumn { Header = FormatHelper.GetWord("DataBase"), Binding = new Binding(nameof(TMOS_DAL.MODEL.TMOSProject.DBName)) });
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(ProjBLL.ProjectList)));
            // TwoWay, so clicking a row writes SelectProject; the handlers below read the
            // selection from the BLL, not from the grid.
            list.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding(nameof(ProjBLL.SelectProject)) { Mode = BindingMode.TwoWay });

            var name = new TextBox { Margin = new Thickness(4) };
            // The PropertyChanged trigger pushes every keystroke into ProjectName, so Add reads
            // the typed text even if the box still has focus when the button is clicked.
            name.SetBinding(TextBox.TextProperty, new Binding(nameof(ProjBLL.ProjectName)) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            var remark = new TextBox { Margin = new Thickness(4) };
            remark.SetBinding(TextBox.TextProperty, new Binding(nameof(ProjBLL.ProjectRemark)) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

            var add = WordButton("Add");
            add.Click += async (s, e) =>
            {
                // The new project's name is the current ProjectName text; a failed result is shown
                // to the user rather than thrown.
                var res = await ProjBLL.AddProject(ProjBLL.ProjectName);
                if (!res.IsSuccess)
                    MessageBox.Show(res.ErrorMessage);
            };
            var save = WordButton("Save");
            // Save runs synchronously, and this handler does not check its outcome.
            save.Click += (s, e) => ProjBLL.UpdataProject();
            var delete = WordButton("Delete");
            delete.Click += (s, e) =>
            {
                // Delete needs both a selection and a Yes in the confirmation; with no selection
                // the dialog is never shown.
                if (ProjBLL.SelectProject != null && MessageBox.Show(FormatHelper.GetWord("ConfirmDelete"), FormatHelper.GetWord("Tips"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    ProjBLL.DeleteProject();
            };
            var setCurrent = WordButton("SetAsCurrentProject");
            setCurrent.Click += async (s, e) => await ProjBLL.SetSelectedProjectAsCurrentProjectAsyn(true);
            var repair = WordButton("Repair");
            repair.Click += async (s, e) =>
            {
                // RepairSelectedProjects takes a list, so the single selection is wrapped in a
                // one-item list; nothing happens without a selection.
                if (ProjBLL.SelectProject != null)
                    await ProjBLL.RepairSelectedProjects(new System.Collections.Generic.List<TMOS_DAL.MODEL.TMOSProject> { ProjBLL.SelectProject });
            };
            var backUp = WordButton("BackUp");
            // The save dialog picks the target file; SelectProject is read when the job runs,
            // which is after the dialog has closed.
            backUp.Click += async (s, e) => await RunOnCsvFile(new System.Windows.Forms.SaveFileDialog(), f => ProjBLL.BackUpSelectProjectToCsvAsync(ProjBLL.SelectProject, f));
            var restore = WordButton("Restore");
            // Same flow as back-up, with an open dialog so only an existing file can be chosen.
            restore.Click += async (s, e) => await RunOnCsvFile(new System.Windows.Forms.OpenFileDialog(), f => ProjBLL.ReductSelectProjectFromCsvAsync(ProjBLL.SelectProject, f));

            var form = new StackPanel { Margin = new Thickness(4) };
            form.Children.Add(new TextBlock { Text = FormatHelper.GetWord("ProjectName"), Margin = new Thickness(4, 4, 4, 0) });
            form.Children.Add(name);
            form.Children.Add(new TextBlock { Text = FormatHelper.GetWord("Remark"), Margin = new Thickness(4, 4, 4, 0) });
            form.Children.Add(remark);
            var buttons = new WrapPanel();
            buttons.Children.Add(add);
            buttons.Children.Add(save);
            buttons.Children.Add(delete);
            buttons.Children.Add(setCurrent);
            buttons.Children.Add(repair);
            buttons.Children.Add(backUp);
            buttons.Children.Add(restore);
            form.Children.Add(buttons);

            var grid = new Grid();
            // The star column takes whatever width is left after the fixed 300-pixel form column.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(300) });
            grid.Children.Add(list);
            Grid.SetColumn(form, 1);
            grid.Children.Add(form);
            Content = grid;
        }

        /// <summary>
        /// Asks for a CSV file with dlg and runs job on it; a failure is shown.
        /// </summary>
        static async System.Threading.Tasks.Task RunOnCsvFile(System.Windows.Forms.FileDialog dlg, System.Func<string, System.Threading.Tasks.Task<CommonExecuteResult>> job)
        {
            // Both dialog types derive from FileDialog, so one helper serves save and open; the
            // filter limits the listing to .csv files.
            dlg.Filter = "CSV|*.csv";
            // Cancel or close returns before job runs, so the BLL is never called without a file.
            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            // The await resumes on the UI thread, so the MessageBox below is shown from the UI
            // thread.
            var res = await job(dlg.FileName);
            if (!res.IsSuccess)
                MessageBox.Show(res.ErrorMessage);
        }
    }
}
