/*
 * Shows a recalculation for a ReCalCpBLL handed in by the settings window. On load, Cal runs on a
 * background worker and the grid is bound to Results once it is done. Log messages are appended to
 * txt_Log as they arrive. The add button proposes a new control point name from the selected
 * result and passes the confirmed name to AddNewCp.
 */
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.DataBrowseBLL.CheckControlPoint;
using MyUiLibrary.WPF;
using QuariLor;
using System.ComponentModel;
using TMOS_DAL.MODEL;
using QuariLor.TraverseNet.Adjust;

namespace TMOS_DATA.Frm.CheckCp
{
    /// <summary>
    /// Frm_CpCalculateResult.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_CpCalculateResult : Window
    {
        private ReCalCpBLL bLL;

        public ReCalCpBLL BLL
        {
            get
            {
                return bLL;
            }

            set
            {
                bLL = value;
            }
        }

        public Frm_CpCalculateResult()
        {
            InitializeComponent();
        }
        public Frm_CpCalculateResult(ReCalCpBLL bLL)
        {
            this.BLL = bLL;
            InitializeComponent();
            //设置呈现模式
            this.SetRenderMode();

            BLL.Log += BLL_Log;
        }

        private void BLL_Log(string Msg, object Sender)
        {
            // Invoke routes the append to the UI thread, which is needed when a message comes from
            // the worker running Cal.
            txt_Log.Dispatcher.Invoke(() =>
            {

                txt_Log.AppendText(Msg);
                txt_Log.ScrollToEnd();
            }
            );
        }

        private void TS_Loaded(object sender, RoutedEventArgs e)
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (ssender, ee) => { BLL.Cal(); };
            bw.RunWorkerCompleted += (ss, ee) =>
            {
                // Bound only after Cal has returned, on the UI thread.
                this.gd_result.ItemsSource = BLL.Results;

            };
            bw.RunWorkerAsync();
        }

        private void btn_AddNewCp_Click(object sender, RoutedEventArgs e)
        {
            // Only adjusted-point results carry a point name; anything else, including no
            // selection, is ignored.
            if (!(BLL.SelectResult is BaseAdjData))
            {
                return;
            }

            // The suggested name is the point name plus "_1", so P12 becomes P12_1. Nothing is
            // added if the dialog is cancelled.
            Frm_InputString f = new Frm_InputString()
            {
                Title = FormatHelper.GetWord("ControlPoint") + " " + FormatHelper.GetWord("Name"),
                InputString = (BLL.SelectResult as BaseAdjData).POINT_NAME + "_1",
            };
            if (f.ShowDialog() == true)
            {
                BLL.AddNewCp(f.InputString);
            }
        }
    }
}
