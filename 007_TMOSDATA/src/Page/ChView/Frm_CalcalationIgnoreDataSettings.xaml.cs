/*
 * Lists the ignore-data settings passed in by the caller and lets the user delete the selected
 * rows right away through a BLL bound to the project's database. A row leaves the list only if the
 * BLL reports that it was deleted. OK only closes the dialog with a true result and commits
 * nothing.
 */
using MyUiLibrary.WPF;
using AlveTix;
using System.Collections.Generic;
using System.Windows;
using TMOS_BLL;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Page.ChView
{
    /// <summary>
    /// Frm_CalcalationIgnoreDataSettings.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_CalcalationIgnoreDataSettings : Window
    {
        /// <summary>
        /// Observable, so the rows the delete handler removes vanish from the grid without a manual
        /// refresh.
        /// </summary>
        public ObservableRangeCollection<CalcalationIgnoreDataSetting> CalcalationIgnoreDataSettings { get; set; } = new ObservableRangeCollection<CalcalationIgnoreDataSetting> { };


        readonly TMOSProject TMOSProject;
        readonly CalcalationIgnoreDataSettingBLL calcalationIgnoreDataSettingBLL;

        public Frm_CalcalationIgnoreDataSettings(IEnumerable<CalcalationIgnoreDataSetting> calcalationIgnoreDataSettings, TMOSProject fmosProject)
        {
            TMOSProject = fmosProject;
            calcalationIgnoreDataSettingBLL = new CalcalationIgnoreDataSettingBLL(fmosProject.DBName);

            // Filled before InitializeComponent, so the bindings already see the initial rows.
            CalcalationIgnoreDataSettings.AddRange(calcalationIgnoreDataSettings);
            InitializeComponent();
            this.SetRenderMode();
        }

        public Frm_CalcalationIgnoreDataSettings()
        {
            InitializeComponent();
        }


        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            // The parameterless constructor leaves the project null, which turns delete into a
            // no-op.
            if (TMOSProject == null)
                return;
            if (dg.SelectedItems.Count == 0)
            {
                return;
            }

            // The selection is copied first because removing rows from the bound collection
            // changes dg.SelectedItems while it would still be enumerated.
            List<CalcalationIgnoreDataSetting> toremove = new List<CalcalationIgnoreDataSetting>();
            foreach (var t in dg.SelectedItems)
            {
                toremove.Add(t as CalcalationIgnoreDataSetting);
            }

            foreach (var t in toremove)
            {
                // A failed delete keeps its row visible, so the list stays in step with the
                // database.
                if (calcalationIgnoreDataSettingBLL.Delete(t))
                {
                    CalcalationIgnoreDataSettings.Remove(t);
                }
            }
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
