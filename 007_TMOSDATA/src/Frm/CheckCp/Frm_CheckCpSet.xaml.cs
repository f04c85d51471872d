/*
 * Dialog for the standard control point movement check (GetCpMoveLevel) on its own
 * CheckCotrolPointBLL, otherwise laid out like the hypothesis-test dialog. Progress callbacks are
 * marshalled to the UI thread to drive pc. OK opens the result window on the same BLL before
 * computing. The stability button computes on a worker thread using SelectBaseCyc and
 * SelectCalCyc.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using TMOS_DAL.MODEL;
using TMOS_BLL.DataBrowseBLL.CheckControlPoint;
using System.Windows.Threading;
using System.ComponentModel;
using MyUiLibrary.WPF;
using AlveTix.OtherModel;

namespace TMOS_DATA.Frm.CheckCp
{
    /// <summary>
    /// Frm_CheckCpSet.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_CheckCpSet : System.Windows.Window
    {
        private CheckCotrolPointBLL bLL;
        public CheckCotrolPointBLL BLL
        {
            get { return bLL; }
            set { bLL = value; }
        }
        public Frm_CheckCpSet()
        {
            InitializeComponent();
        }

        public Frm_CheckCpSet(TMOSProject project, TMOSTask task)
        {
            BLL = new CheckCotrolPointBLL(project, task);
            InitializeComponent();
            this.SetRenderMode();
            // Only this constructor creates BLL and wires its progress event; the parameterless
            // one leaves both unset.
            BLL.DisProcess += BLL_DisProcess;
        }


        private void BLL_DisProcess(int max, int value,string DoingWhat)
        {
            // Progress is value/max, or 1.0 when max is 0; pc is visible only strictly between 0
            // and 1, so 3 of 4 shows 0.75 and 4 of 4 hides it.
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
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            // The result window is handed this BLL and shown modelessly, then GetCpMoveLevel runs
            // synchronously on the UI thread.
            Frm_ShowCheckCpResult frm = new Frm_ShowCheckCpResult(BLL);
            frm.Show();
            BLL.GetCpMoveLevel();
        }
      
        private void btn_ShowStb_Click(object sender, RoutedEventArgs e)
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += (ss, ee) =>
            {
                BLL.CalStability(BLL.SelectBaseCyc, BLL.SelectCalCyc);
            };
            backgroundWorker.RunWorkerCompleted += (ss, ee) =>
            {
                // Hiding pc here covers a last progress report below max, which would otherwise
                // leave it visible.
                pc.Visibility = System.Windows.Visibility.Hidden;
                new Frm_ShowStability(BLL).ShowDialog();
            };
            backgroundWorker.RunWorkerAsync();
        }
    }
}
