/*
 * Drives a chi-square test window over a ChiSquareBLL built from a project and task. Choosing the
 * test radio button shows the fixed tips. Choosing the data radio button asks for one cycle,
 * stores it on the BLL and runs its adjustment. Ok asks the BLL for its verdict and shows one of
 * two messages, and messages raised by the BLL appear in message boxes.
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
    /// Frm_ChiSquare.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_ChiSquare : Window
    {
        /// <summary>
        /// Fetched again on every read.
        /// </summary>
        public string Tips => FormatHelper.GetWord(@"ChiSquareTips");

        ChiSquareBLL bll;
        public ChiSquareBLL BLL { get { return bll; } set { bll = value; } }

        //显示窗口
        public Frm_ChiSquare()
        {
            InitializeComponent();
        }
        public Frm_ChiSquare(TMOSProject proj, TMOSTask task)
        {
            // Created before InitializeComponent and before the event hookup; the parameterless
            // constructor leaves BLL unset.
            BLL = new ChiSquareBLL(proj, task);
            InitializeComponent();
            this.SetRenderMode();
            BLL.MsgBroadCastEvent += bll_MsgBroadCastEvent;
            this.Loaded += Frm_ChiSquare_Loaded;
        }

        void Frm_ChiSquare_Loaded(object sender, RoutedEventArgs e)
        {
            // Opens in test mode; checking the button raises its Checked handler, which fills the
            // labels.
            rdb_Test.IsChecked = true;
        }
        void bll_MsgBroadCastEvent(string Msg, object Sender)
        {
            MessageBox.Show(Msg);
        }
        private void rdb_Test_Checked(object sender, RoutedEventArgs e)
        {
            lab_knowMeanError.Text = FormatHelper.GetWord(@"KnowMeanError") + @": ";
            lab_SubsampleMeanError.Text = FormatHelper.GetWord(@"SubsampleMeanError") + @": ";
            lab_Tips.Text = Tips;
        }

        private void rdb_UseData_Checked(object sender, RoutedEventArgs e)
        {
            lab_knowMeanError.Text = FormatHelper.GetWord(@"InstrumentGetAnglePrec") + @": ";
            lab_SubsampleMeanError.Text = FormatHelper.GetWord(@"PosteriorAnglePrec") + @": ";

            // The cycle picker is bounded by BLL.MaxCyc. If it is cancelled, the labels keep the
            // data-mode texts but the BLL is left unchanged.
            Frm_SelectOneCyc frm = new Frm_SelectOneCyc(BLL.MaxCyc);
            if (frm.ShowDialog() == true)
            {
                lab_Tips.Text = FormatHelper.GetWord(@"ExecutingAdjustment") + @"...";
                BLL.SelectedCyc = frm.SelectedCyc;
                BLL.AdjustCycDataAndSetProperties();
                lab_Tips.Text = Tips;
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
                MessageBox.Show(FormatHelper.GetWord(@"ChiSquareResultTips1"));
            }
            else
            {
                // The message is formatted with 100 minus the BLL's a value.
                MessageBox.Show(FormatHelper.GetFormatString(@"ChiSquareResultTips2Format", 100 - BLL.a));
            }
        }
    }
}
