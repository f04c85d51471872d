/*
 * Dialog that runs the hypothesis-test variant of the control point check on a CheckCotrolPointBLL
 * it builds from a project and task. Progress that the BLL reports through DisProcess is
 * marshalled to the UI thread and drives pc's Value and Visibility. OK opens the result window on
 * the shared BLL and then runs the test. The stability button computes stability between
 * SelectBaseStartCyc and SelectBaseEndCyc on a worker thread, then opens the stability dialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using TMOS_DAL.MODEL;
using TMOS_BLL.DataBrowseBLL.CheckControlPoint;
using System.Windows.Threading;
using System.ComponentModel;
using MyUiLibrary.WPF;

namespace TMOS_DATA.Frm.CheckCp
{
    /// <summary>
    /// Frm_CheckCpHypothesisTestSet.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_CheckCpHypothesisTestSet : System.Windows.Window
    {
        private CheckCotrolPointBLL bLL;
        public CheckCotrolPointBLL BLL
        {
            get { return bLL; }
            set { bLL = value; }
        }
        public Frm_CheckCpHypothesisTestSet(TMOSProject project, TMOSTask task)
        {
            BLL = new CheckCotrolPointBLL(project, task);
            InitializeComponent();
            // DisProcess is subscribed only here; the parameterless constructor leaves BLL null
            // and unsubscribed.
            BLL.DisProcess += BLL_DisProcess;
            this.SetRenderMode();
        }

        public Frm_CheckCpHypothesisTestSet()
        {
            InitializeComponent();
        }


        private void BLL_DisProcess(int max, int value,string doingwhat)
        {
            // Invoke is needed because DisProcess can fire from the worker thread in
            // btn_ShowStb_Click. With max 0 progress stays 1.0; value 50 of max 200 gives 0.25 and
            // pc is shown, while 0 or a finished count (value == max gives 1.0) hides pc.
            this.Dispatcher.Invoke(() =>
            {
                var progress = 1.0;
                if (max != 0)
                    progress = value * 1.0 / max;
                if (progress > 0 && progress < 1)
                {
                    pc.Value = progress;
                    pc.Visibility = System.Windows.Visibility.Visible;
                }
                else
                    pc.Visibility = System.Windows.Visibility.Hidden;
            });
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            // The result window gets this same BLL and is shown modelessly before the test runs
            // synchronously on the UI thread.
            Frm_ShowCheckCpResult frm = new Frm_ShowCheckCpResult(BLL);
            frm.Show();
            BLL.GetCpMoveLevel_HypothesisTest();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btn_ShowStb_Click(object sender, RoutedEventArgs e)
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += (ss, ee) =>
            {
                BLL.CalStability(BLL.SelectBaseStartCyc, BLL.SelectBaseEndCyc);
            };
            backgroundWorker.RunWorkerCompleted += (ss, ee) =>
            {
                pc.Visibility = System.Windows.Visibility.Hidden;
                // BackgroundWorker raises RunWorkerCompleted on the UI thread, so pc can be
                // touched directly and the dialog opens modally over this window.
                new Frm_ShowStability(BLL).ShowDialog();
            };
            backgroundWorker.RunWorkerAsync();
        }

    }
}
