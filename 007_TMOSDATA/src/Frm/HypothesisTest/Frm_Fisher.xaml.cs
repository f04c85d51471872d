/*
 * Drives a Fisher test window that compares two matrices through a FisherBLL built from a project
 * and task. In data mode the user picks two cycles, which become the group box headers and the
 * BLL's selected cycles before its adjustment runs. Ok shows one of two messages chosen by the
 * BLL's verdict, naming whatever the two headers currently say.
 */
using System.Windows;
using System.Windows.Controls;
using QuariLor;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL.HypothesisTest;
using TMOS_DAL.MODEL;
using MyUiLibrary.WPF;

namespace TMOS_DATA.Frm.HypothesisTest
{
    /// <summary>
    /// Frm_Fisher.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_Fisher : Window
    {
        FisherBLL bLL;
        public FisherBLL BLL { get { return bLL; } set { bLL = value; } }

        //显示窗口
        public Frm_Fisher()
        {
            InitializeComponent();
        }
        public Frm_Fisher(TMOSProject proj, TMOSTask task)
        {
            BLL = new FisherBLL(proj, task);
            InitializeComponent();
            this.SetRenderMode();
            BLL.MsgBroadCastEvent += BLL_MsgBroadCastEvent;
        }

        void BLL_MsgBroadCastEvent(string Msg, object Sender)
        {
            MessageBox.Show(Msg);
        }

        /// <summary>
        /// Resets the headers to the generic matrix names, replacing any period labels set in data
        /// mode.
        /// </summary>
        private void rdb_Test_Checked(object sender, RoutedEventArgs e)
        {
            gb_matrix1.Header = FormatHelper.GetWord(@"Matrix1");
            gb_matrix2.Header = FormatHelper.GetWord(@"Matrix2");
        }

        private void rdb_UseData_Checked(object sender, RoutedEventArgs e)
        {
            Frm_SelectTwoCyc frm = new Frm_SelectTwoCyc(BLL.MaxCyc);
            if (frm.ShowDialog() == true)
            {
                lab_Tips.Text = FormatHelper.GetWord(@"ExecutingAdjustment") + @"...";
                // Both cycles are stored before AdjustCycDataAndSetProperties, which runs only
                // after a confirmed pick.
                BLL.SelectedCyc1 = frm.SelectedCyc1;
                BLL.SelectedCyc2 = frm.SelectedCyc2;
                gb_matrix1.Header = FormatHelper.GetFormatString(@"ThePeriodFormat", frm.SelectedCyc1);
                gb_matrix2.Header = FormatHelper.GetFormatString(@"ThePeriodFormat", frm.SelectedCyc2);
                BLL.AdjustCycDataAndSetProperties();
                // The tip is cleared rather than restored after the adjustment.
                lab_Tips.Text = @"";
            }
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            if (BLL.IsDiffObv())
            {
                // The headers feed the message, so it names either the matrix titles or the chosen
                // periods.
                MessageBox.Show(FormatHelper.GetFormatString(@"FisherCalResult1Format", gb_matrix1.Header, gb_matrix2.Header));
            }
            else
            {
                MessageBox.Show(FormatHelper.GetFormatString(@"FisherCalResult2Format", gb_matrix1.Header, gb_matrix2.Header, 100 - BLL.a));
            }
        }

        private void TS_Loaded(object sender, RoutedEventArgs e)
        {
            // Selecting test mode on load runs rdb_Test_Checked, so the headers start with the
            // matrix titles.
            rdb_Test.IsChecked = true;
        }
    }
}
