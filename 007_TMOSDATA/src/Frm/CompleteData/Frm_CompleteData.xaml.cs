/*
 * Window that lets the user fill in missing point data for one project and task, with all work
 * done by a DataCompleteBLL created in the main constructor. The buttons only forward to that
 * business object; the search in other cycles runs on a background worker so the window stays
 * responsive. The business object reports progress through its DisProcess event, which this window
 * moves onto the UI thread to update a tip label and a progress row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MyUiLibrary.WPF;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.CompleteData
{
    /// <summary>
    /// Frm_CompleteData.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_CompleteData : Window
    {
        /// <summary>
        /// 完成数据业务类
        /// </summary>
        public DataCompleteBLL BLL { get; set; }
        /// <summary>
        /// Last select-all state sent to the business object; each click flips it before passing it
        /// on.
        /// </summary>
        private bool selectAll = false;
        /// <summary>
        /// 用于解决窗体设计器出错的无参构造
        /// </summary>
        public Frm_CompleteData()
        {
            // BLL stays null here, and every button handler uses BLL, so only the main constructor
            // gives a working window.
            InitializeComponent();
        }
        /// <summary>
        /// 主构造
        /// </summary>
        /// <param name="proj"></param>
        /// <param name="task"></param>
        public Frm_CompleteData(TMOSProject proj, TMOSTask task)
        {
            //初始化业务逻辑类
            BLL = new DataCompleteBLL(proj, task);
            InitializeComponent();
            WPFWindowExtend.SetRenderMode(this);
            // Subscribed after InitializeComponent, because the handler writes to controls that
            // exist only once the XAML is loaded.
            BLL.DisProcess += BLL_DisProcess;   //注册业务类进度事件
        }

        /// <summary>
        /// May be raised from the background worker's thread, so all control access goes through
        /// the Dispatcher.
        /// </summary>
        private void BLL_DisProcess(int max, int value, string DoingWhat)
        {
            // Invoke waits until the UI has applied the update, so progress reports are shown in
            // the order they were raised.
            this.Dispatcher.Invoke(() =>
            {
                this.lab_ProcessTips.Text = DoingWhat;
                // A max of zero counts as finished, which avoids dividing by zero, e.g. max 0
                // gives progress = 1.
                var progress = 1.0;
                if (max != 0)
                {
                    // The 1.0 factor avoids integer division, e.g. value 3 and max 4 give 0.75
                    // rather than 0.
                    progress = value * 1.0 / max;
                }
                // Only progress strictly between 0 and 1 shows the bar; 0, 1 or anything beyond
                // collapses the row.
                if (progress > 0 && progress < 1)
                {
                    this.Row_Process.Height = new GridLength(1, GridUnitType.Auto);
                    this.Process.Value = progress;
                    this.Process.Visibility = Visibility.Visible;
                }
                else
                {
                    this.Row_Process.Height = new System.Windows.GridLength(0);
                    this.Process.Visibility = Visibility.Hidden;
                }
            });
        }

        /// <summary>
        /// 从其他周期中查询数据
        /// </summary>
        private void btn_FindFromExistCyc_Click(object sender, RoutedEventArgs e)
        {
            // FindRecentCycDatas runs off the UI thread; its progress reaches the window only
            // through DisProcess.
            var worker = new BackgroundWorker();
            worker.DoWork += (ss, ee) =>
            {
                BLL.FindRecentCycDatas();
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// 全选按钮
        /// </summary>
        private void btn_SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // The assignment flips the field and passes the new value, so the first click passes
            // true and the second false.
            this.BLL.SelectALL(this.selectAll = !this.selectAll);
        }

        /// <summary>
        /// 补足数据按钮
        /// </summary>
        private void btn_CompleteData_Click(object sender, RoutedEventArgs e)
        {
            this.BLL.SupplementData();
        }

        private void btn_CancelSupple_Click(object sender, RoutedEventArgs e)
        {
            var selectMissPoints = new List<MissingPoint>(this.grid_MissingPoints.SelectedItems.Count);
            for (int i = 0; i < this.grid_MissingPoints.SelectedItems.Count; i++)
            {
                // The `as` cast skips selected rows that are not MissingPoint objects instead of
                // throwing.
                var item = this.grid_MissingPoints.SelectedItems[i] as MissingPoint;
                if (item != null)
                {
                    selectMissPoints.Add(item);
                }
            }
            // With nothing selected this passes an empty list.
            BLL.CancelSupplementData(selectMissPoints);
        }
    }
}
