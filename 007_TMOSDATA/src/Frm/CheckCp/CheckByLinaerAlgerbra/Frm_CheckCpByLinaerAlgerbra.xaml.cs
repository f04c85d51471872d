/*
 * Builds a CheckCotrolPointBLL for the given project and task and runs checks on it. OK opens a
 * result window tied to the BLL, then runs the linear-algebra movement check. The stability button
 * runs CalStability on a background worker and opens the stability dialog when it finishes.
 * Progress reported by the BLL drives the pc indicator.
 */
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.DataBrowseBLL.CheckControlPoint;
using MyUiLibrary.WPF;
using QuariLor;
using TMOS_DAL.MODEL;
using System.ComponentModel;

namespace TMOS_DATA.Frm.CheckCp.CheckByLinaerAlgerbra
{
    /// <summary>
    /// Frm_CheckCpByLinaerAlgerbra.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_CheckCpByLinaerAlgerbra : Window
    {
        private CheckCotrolPointBLL bLL;

        public CheckCotrolPointBLL BLL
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

        public Frm_CheckCpByLinaerAlgerbra()
        {
            InitializeComponent();
        }
        public Frm_CheckCpByLinaerAlgerbra(TMOSProject project, TMOSTask task)
        {
            this.BLL = new CheckCotrolPointBLL(project, task);
            InitializeComponent();
            //设置呈现模式
            this.SetRenderMode();
            BLL.DisProcess += BLL_DisProcess;
        }

        private void BLL_DisProcess(int max, int value, string DoingWhat)
        {
            // Invoke moves the update to the UI thread, since reports can come from the background
            // worker. pc is shown only for a fraction strictly between 0 and 1. For example, value
            // 5 of max 10 gives 0.5 and shows it. A max of 0 falls back to 1 and hides it, as does
            // a finished 10 of 10.
            this.Dispatcher.Invoke(() =>
            {
                double progress = 1;
                if (max != 0)
                {
                    progress = ((value * 1.0) / max);
                }
                if (progress > 0 && progress < 1)
                {
                    pc.Value = progress;
                    pc.Visibility = Visibility.Visible;
                }
                else
                {
                    pc.Visibility = Visibility.Hidden;
                }
            });
          
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            // Pushes a pending grid cell edit into its source before the check reads the data.
            dg.CommitEdit();
            // The result window is created first so its log handler is attached before the check
            // starts broadcasting.
            Frm_ShowCheckCpResult f = new Frm_ShowCheckCpResult(BLL);
            f.Show();
            BLL.GetCpMoveLevel_Algerbra(ckb_SetBase.IsChecked.Value);

        }

        private void btn_ShowStb_Click(object sender, RoutedEventArgs e)
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (ss, ee) =>
            {
                BLL.CalStability(BLL.SelectBaseCyc, BLL.SelectCalCyc);
            };
            bw.RunWorkerCompleted += (ss, ee) =>
            {
                // Runs on the UI thread after CalStability returns; hides any progress left
                // visible before opening the dialog.
                pc.Visibility = Visibility.Hidden;
                Frm_ShowStability f = new Frm_ShowStability(BLL);
                f.ShowDialog();
            };
            bw.RunWorkerAsync();
        }
    }
}
