/*
 * Builds a CheckCotrolPointBLL for the given project and task. OK opens a result window attached
 * to it, then runs the vector-length movement check with the base-setting checkbox value. Cancel
 * closes the dialog with a false result.
 */
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.DataBrowseBLL.CheckControlPoint;
using MyUiLibrary.WPF;
using QuariLor;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.CheckCp.CheckByVecotor
{
    /// <summary>
    /// Frm_CheckCpByVectorSet.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_CheckCpByVectorSet : Window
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

        public Frm_CheckCpByVectorSet()
        {
            InitializeComponent();
        }

        public Frm_CheckCpByVectorSet(TMOSProject project, TMOSTask task)
        {
            this.BLL = new CheckCotrolPointBLL(project, task);
            InitializeComponent();
            //设置呈现模式
            this.SetRenderMode();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window that was opened with ShowDialog.
            DialogResult = false;
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            // Created before the check so its log handler is already attached when the BLL starts
            // broadcasting.
            Frm_ShowCheckCpResult f = new Frm_ShowCheckCpResult(BLL);
            f.Show();
            BLL.GetCpMoveLevel_VectorLenghtCheck(ckb_SetBase.IsChecked.Value);
        }
    }
}
