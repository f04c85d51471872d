/*
 * Lets the user pick a start date and a numeric threshold, then runs data completion for the
 * current task of the BLL's selected project. Clicking the time field opens a day picker limited
 * to the task's selectable dates, and the earliest chosen day is shown and kept in selectTime. The
 * OK handler needs both that date and a parseable threshold before it runs the cycle
 * delete/reindex step and then the completion step on a background task.
 */
using MyUiLibrary.WPF;
using QuariLor;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TMOS_BLL.DataBrowseBLL;

namespace TMOS_DATA.Frm
{
    /// <summary>
    /// Frm_AutoDataComplete.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_AutoDataComplete : System.Windows.Window
    {
        public TMOS_DATA_BLL BLL { get; set; }
        public Frm_AutoDataComplete(TMOS_DATA_BLL bll)
        {
            BLL = bll;
            InitializeComponent();
            this.SetRenderMode();
        }

        public Frm_AutoDataComplete()
        {
            InitializeComponent();
        }
        DateTime? selectTime=null;

        private void txt_time_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Without a loaded task or selected project there are no dates to offer, so no picker
            // is opened.
            if ((BLL.Task == null) || (BLL.SelectProj == null))
            {
                return;
            }
            var allDays = BLL.GetTaskSelectableDates();
            Frm_SelectDay showFRM;
                showFRM = new Frm_SelectDay(DateTime.Now.Year, allDays);
            showFRM.OnSelectionsChanged += (ss, days) =>
            {
                // An empty selection is ignored and leaves the picker open; with several days
                // chosen only the earliest is used, so picking three days keeps the first of them.
                if (days.Count() == 0) return;
                showFRM.Close();
                lab_SelectDate.Text = days.Min().ToString("yyyy/MM/dd");
                selectTime = days.Min();
            };
            showFRM.ShowDialog();
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private async void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            // A missing date or threshold text that double.TryParse rejects, such as "abc",
            // returns without running anything or showing a message.
            if (selectTime is null) return;
            if (!double.TryParse(txt_threshold.Text, out double tra))
            {
                return;
            }
            // Both calls run in sequence on one background task, and the await means the finish
            // message only appears after both have returned.
            await Task.Run(() =>
            {
                DataCompleteBLL.DeleteCycAndSetCycIndex(BLL.SelectProj.DBName, BLL.Task, tra);
                DataCompleteBLL.SimpleComplete(BLL.SelectProj.DBName, BLL.Task.ID, startDate: selectTime);
            });
            MessageBox.Show(FormatHelper.GetWord("ExecuteFinish"));
        }
    }
}
