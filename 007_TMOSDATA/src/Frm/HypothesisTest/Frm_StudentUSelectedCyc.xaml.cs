/*
 * Lets the user pick a point and a cycle range for the Student test on a StudentUBLL shared with
 * the opening window, and it closes with true only when that choice is usable.
 */
using QuariLor;
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL;

namespace TMOS_DATA.Frm.HypothesisTest
{
    /// <summary>
    /// Frm_StudentUSelectedCyc.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_StudentUSelectedCyc : Window
    {
        /// <summary>
        /// Shared with the opening window, which reads SelectedCyc, SelectedMinCyc, SelectedMaxCyc
        /// and SelectedPoint from it after this dialog closes.
        /// </summary>
        private TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentUBLL bLL;
        /// <summary>
        /// BLL层
        /// </summary>
        public TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentUBLL BLL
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

        public Frm_StudentUSelectedCyc()
        {
            InitializeComponent();
        }
        public Frm_StudentUSelectedCyc(TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentUBLL bLL)
        {
            this.BLL = bLL;
            InitializeComponent();

            //抗锯齿
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 确定
        /// </summary>
        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            // OK succeeds only when the cycle span is more than 1 and a point is chosen. With max
            // 5 and min 3 the span is 2, which gives true. With max 4 and min 3 the span is 1, so
            // the window still closes, but with false.
            this.DialogResult=(this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).SelectedMaxCyc
                                               - (this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).SelectedMinCyc > 1
                              &&(this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).SelectedPoint != null;
        }
    }
}
