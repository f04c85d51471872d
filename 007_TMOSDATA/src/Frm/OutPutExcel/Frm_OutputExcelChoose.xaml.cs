/*
 * Dialog for exporting a report to Excel for one project and task. The constructor builds an
 * OutPutReportBLL, gives it the project and task, and subscribes to its progress and message
 * events. On load it refreshes that BLL, and OK asks for a folder and awaits the export into it.
 * Progress events update the tip text and the bar on the UI thread. The other handlers open the
 * selected report handler's preview picture, or modal dialogs that edit name replacements and
 * alarm values for the same project and task.
 */
using Microsoft.Win32;
using MyUiLibrary;
using MyUiLibrary.WPF;
using QuariLor;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AlveTix.OtherModel;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.ExcelReport;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.OutPutExcel
{
    /// <summary>
    /// Frm_OutputExcelChoose.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_OutputExcelChoose : Window
    {
        public Frm_OutputExcelChoose()
        {
            InitializeComponent();
        }


        public OutPutReportBLL BLL { get; set; }


        public Frm_OutputExcelChoose(TMOSTask task, TMOSProject Project)
        {
            // The BLL is filled and assigned before InitializeComponent, so it already exists
            // while the XAML loads.
            var bll = new OutPutReportBLL();

            bll.SelectProj = Project;
            bll.Task = task;
            BLL = bll;




            InitializeComponent();
            WPFWindowExtend.SetRenderMode(this);


            BLL.DisProcess += BLL_DisProcess;
            BLL.MsgBroadCastEvent += BLL_MsgBroadCastEvent;



        }

        private void BLL_MsgBroadCastEvent(string Msg, object Sender = null)
        {
            this.msgbox.MessageShow(Msg, 10);
        }

        /// <summary>
        /// Dispatcher.Invoke lets the BLL raise this from any thread. A ratio strictly between 0
        /// and 1 is shown as it is, at full opacity. Zero, one, a max of 0, or any value outside
        /// that range shows a full bar dimmed to half opacity. Example: max 200 and value 50 give
        /// 0.25, while value 200 gives 1 and the dimmed full bar.
        /// </summary>
        private void BLL_DisProcess(int max, int value, string DoingWhat)
        {
            this.Dispatcher.Invoke(() =>
            {
                this.lab_Tips.Text = DoingWhat;

                double progress = 0;
                if (max != 0)
                {
                    progress = value * 1.0 / max;
                }

                if (progress < 1 && progress > 0)
                {
                    this.Process.Opacity = 1;
                    this.Process.Value = progress;
                }
                else
                {
                    this.Process.Value = 1;
                    this.Process.Opacity = 0.5;
                }
            });
        }

        private async void btn_Ok_Click(object sender, RoutedEventArgs e)
        {



            var sf = new System.Windows.Forms.FolderBrowserDialog();
            // Cancelling the folder picker leaves the dialog unchanged and starts no export.
            if (!(sf.ShowDialog() == System.Windows.Forms.DialogResult.OK)) return;

            this.Process.Visibility = this.lab_Tips.Visibility = Visibility.Visible;
            this.lab_Tips.Text = FormatHelper.GetWord("ExecutingOutputExcel") + "...";
            // The result carries IsSuccess and ErrorMessage, and either outcome ends up in the tip
            // text.
            var res = await BLL.OutPutReport(sf.SelectedPath);
            if (res.IsSuccess)
            {
                this.lab_Tips.Text = FormatHelper.GetWord("FinishOutput");
            }
            else
            {
                this.lab_Tips.Text = res.ErrorMessage;
            }

        }

        private async void TS_Loaded(object sender, RoutedEventArgs e)
        {


             await   this.BLL.Refresh();

        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void img_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (BLL.SelectReportHandler == null)
            {
                return;
            }

            var handler = BLL.SelectReportHandler as IExcelReportHandler;
            // The preview opens only when the handler gives a picture path that exists on disk. It
            // is launched with the Open verb, and any exception from Start is caught and dropped.
            if (!string.IsNullOrEmpty(handler.PreviewPicturePath) && File.Exists(handler.PreviewPicturePath))
            {
                Process previewProcess = new Process();
                previewProcess.StartInfo.FileName = handler.PreviewPicturePath;
                previewProcess.StartInfo.Verb = "Open";
                //不创建窗口
                previewProcess.StartInfo.CreateNoWindow = true;
                try
                {
                    previewProcess.Start();
                }
                catch
                {

                }
            }
        }

        private void btn_setPointNameReplace_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {

            // Both settings dialogs are modal and get the project and task held by the BLL.
            var frm = new VELVIVIK.Page.Frm_SetReportNameReplace(BLL.SelectProj, BLL.Task);
            frm.ShowDialog();
        }

        private void btn_setAlarmValue_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            var frm = new TMOS.Frm_SetAlarmValue(this.BLL.SelectProj, this.BLL.Task);
            var res=frm.ShowDialog();
        }
    }
}
