/*
 * Settings dialog holding two mode values and a BLL reference. OK and Cancel only set
 * DialogResult, which in WPF closes a window opened with ShowDialog and becomes its return value.
 */
using QuariLor;
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.DataBrowseBLL;



namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    /// <summary>
    /// Frm_AddEllipseBySectionsSetting.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_AddEllipseBySectionsSetting : Window
    {

        public ThreeDAnalysisBLL BLL { get; set; }
        /// <summary>
        /// 拟合椭圆的计算模式
        /// </summary>
        public int FitEllipseByDataMode { get; set; }
        /// <summary>
        /// 断面椭圆的投影模式
        /// </summary>
        public int PlaneProjectMode { get; set; } = 0;

        public Frm_AddEllipseBySectionsSetting(ThreeDAnalysisBLL bll)
        {
            BLL = bll;
            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
        }
        /// <summary>
        /// Leaves BLL null and skips SetRenderMode.
        /// </summary>
        public Frm_AddEllipseBySectionsSetting()
        {
            InitializeComponent();
        }


        private void Btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Btn_ok_Click(object sender, RoutedEventArgs e)
        {




            // Setting DialogResult throws if the window was not shown with ShowDialog.
            DialogResult = true;
        }
    }
}
