/*
 * Drives a Student t test window backed by a StudentTBLL built from a project and task. In test
 * mode the labels show generic names. In data mode a selection dialog shares the same BLL, and
 * after it confirms a point the labels are rewritten with the chosen cycle, cycle range and point
 * name before the BLL loads its data. Ok picks one of four messages from the BLL's verdict and the
 * current mode, and BLL messages show in message boxes.
 */
using System.Windows;
using System.Windows.Controls;
using QuariLor;
using TMOS_BLL.DataBrowseBLL.HypothesisTest;
using TMOS_DAL.MODEL;
using MyUiLibrary.WPF;

namespace TMOS_DATA.Frm.HypothesisTest
{
    /// <summary>
    /// Frm_StudentT.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_StudentT : Window
    {
        public string Tips => FormatHelper.GetWord(@"StudentTTips");

        StudentTBLL bLL;
        public StudentTBLL BLL { get { return bLL; } set { bLL = value; } }

        //显示窗口
        public Frm_StudentT()
        {
            InitializeComponent();

        }
        public Frm_StudentT(TMOSProject proj, TMOSTask task)
        {
            BLL = new StudentTBLL(proj, task);
            InitializeComponent();
            this.SetRenderMode();
            BLL.MsgBroadCastEvent += BLL_MsgBroadCastEvent;
        }

        void BLL_MsgBroadCastEvent(string Msg, object Sender)
        {
            MessageBox.Show(Msg);
        }
        private void rdb_Test_Checked(object sender, RoutedEventArgs e)
        {
            lab_matrixMeanDistortionLevel.Text = FormatHelper.GetWord(@"SignificanceLevelOfMaternalMeanDistortion")+@": ";
            lab_SampleMean.Text = FormatHelper.GetWord(@"SampleMean") + @": ";
            lab_MatrixhypValue.Text = FormatHelper.GetWord(@"AssumptionValueOfMaternalMean") + @": ";
            lab_SampleMeanError.Text = FormatHelper.GetWord(@"MeanSquareErrorOfSubSamples") + @": ";
            lab_Tips.Text = Tips;
        }

        private void rdb_UseData_Checked(object sender, RoutedEventArgs e)
        {
            // The dialog is handed this same BLL, and the labels below read its SelectedCyc,
            // SelectedMinCyc, SelectedMaxCyc and SelectedPoint once it closes.
            Frm_StudentTSelectCyc frm = new Frm_StudentTSelectCyc(BLL);
            if (frm.ShowDialog() == true)
            {
                if (BLL.SelectedPoint != null)
                {
                    lab_Tips.Text = FormatHelper.GetWord(@"ExecutingStatistics") + @"... ";
                    // The single cycle labels the tested values, and the min to max range labels
                    // the sample statistics.
                    lab_matrixMeanDistortionLevel.Text = FormatHelper.GetFormatString(@"SignificantLevelOfPeriodOfPointSDFormat", BLL.SelectedCyc, BLL.SelectedPoint.POINT_NAME) + @": ";
                    lab_SampleMean.Text = FormatHelper.GetFormatString(@"SdMeanOfPeriodOfPointFormat", BLL.SelectedMinCyc, BLL.SelectedMaxCyc, BLL.SelectedPoint.POINT_NAME) + @": ";
                    lab_MatrixhypValue.Text = FormatHelper.GetFormatString(@"SdMeanOfPeriodOfPointFormat", BLL.SelectedCyc, BLL.SelectedPoint.POINT_NAME) + @": ";
                    lab_SampleMeanError.Text = FormatHelper.GetFormatString(@"SdMeanErrorOfPeriodOfPointFormat", BLL.SelectedMinCyc, BLL.SelectedMaxCyc, BLL.SelectedPoint.POINT_NAME) + @": ";
                    // Labels are set first, then the BLL gathers the data for the chosen point.
                    BLL.GetDataAndSetProperties();
                    lab_Tips.Text = Tips;
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Starting in test mode runs rdb_Test_Checked, filling the generic labels.
            rdb_Test.IsChecked = true;
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            if (BLL.IsDiffObv())
            {
                // IsChecked is a nullable bool, so only an explicit true counts as test mode.
                if (rdb_Test.IsChecked == true)
                {
                    MessageBox.Show(FormatHelper.GetWord(@"StudentTTestResultTips1"));
                }
                else
                {
                    // A missing point gives an empty name instead of a null dereference.
                    MessageBox.Show(FormatHelper.GetFormatString(@"StudentTTestResultFormat1", BLL.SelectedCyc, BLL.SelectedPoint == null ? "" : BLL.SelectedPoint.POINT_NAME));
                }
            }
            else
            {
                if (rdb_Test.IsChecked == true)
                {
                    // Test mode reports HypValue together with 100 minus the BLL's a value.
                    MessageBox.Show(FormatHelper.GetFormatString(@"StudentTTestResultFormat2", BLL.HypValue, 100 - BLL.a));
                }
                else
                {
                    MessageBox.Show(FormatHelper.GetFormatString(@"StudentTTestResultFormat3", BLL.SelectedCyc, BLL.SelectedPoint == null ? "" : BLL.SelectedPoint.POINT_NAME, 100 - BLL.a));
                }
            }
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
