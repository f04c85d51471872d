/*
 * Modal dialog for a new point's details. OK sets DialogResult to true and Cancel sets it to
 * false, which closes the window and gives btn_addPoint_Click the value it reads from ShowDialog.
 * The parameterless constructor leaves BLL null and skips SetRenderMode.
 */
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.DataBrowseBLL;

namespace TMOS_DATA.Frm.ErrorEllipse
{
    /// <summary>
    /// Frm_PointInfo.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_PointInfo : Window
    {
        public ErrorEllipseBLL BLL { get; set; }

        public Frm_PointInfo(ErrorEllipseBLL bLL)
        {
            BLL = bLL;
            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
        }

        public Frm_PointInfo()
        {
            InitializeComponent();
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
