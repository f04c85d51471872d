/*
 * Modal dialog showing the stability results held by the CheckCotrolPointBLL it is given. It is
 * opened after CalStability finishes, and its only action closes it with a true result.
 */
using MyUiLibrary.WPF;
using QuariLor;
using System.Windows;
using TMOS_BLL.DataBrowseBLL.CheckControlPoint;

namespace TMOS_DATA.Frm.CheckCp
{
    /// <summary>
    /// Frm_ShowStability.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_ShowStability : Window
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

        public Frm_ShowStability()
        {
            InitializeComponent();
        }
        public Frm_ShowStability(CheckCotrolPointBLL bLL)
        {
            this.BLL = bLL;
            InitializeComponent();
            //设置呈现模式
            this.SetRenderMode();
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult ends the caller's ShowDialog call.
            DialogResult = true;
        }
    }
}
