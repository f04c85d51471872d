/*
 * Settings dialog for recalculating control points. It creates a ReCalCpBLL for the project and
 * task, and its four buttons move selected points into or out of the control-point set and the Sp
 * set through that BLL. Messages the BLL broadcasts appear in message boxes. OK hands the same BLL
 * to the result window, so the choices made here are what it computes with.
 */
using MyUiLibrary.WPF;
using QuariLor;
using System.Windows;
using TMOS_BLL.DataBrowseBLL.CheckControlPoint;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.CheckCp
{
    /// <summary>
    /// Frm_CpCalculateSet.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_CpCalculateSet : Window
    {
        private ReCalCpBLL bLL;

        public ReCalCpBLL BLL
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

        public Frm_CpCalculateSet()
        {
            InitializeComponent();
        }
        public Frm_CpCalculateSet(TMOSProject proj, TMOSTask task)
        {
            this.BLL = new ReCalCpBLL(proj, task);
            InitializeComponent();
            //设置呈现模式
            this.SetRenderMode();
            BLL.MsgBroadCastEvent += BLL_MsgBroadCastEvent;
        }

        private void BLL_MsgBroadCastEvent(string Msg, object Sender)
        {
            MessageBox.Show(Msg);
        }

        private void btn_AddCp_Click(object sender, RoutedEventArgs e)
        {
            BLL.AddToCp();
        }

        private void btn_RemoveCp_Click(object sender, RoutedEventArgs e)
        {
            BLL.RemoveCp();
        }

        private void btn_AddSp_Click(object sender, RoutedEventArgs e)
        {
            BLL.AddToSp();
        }

        private void btn_RemoveSp_Click(object sender, RoutedEventArgs e)
        {
            BLL.RemoveSp();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            Frm_CpCalculateResult f = new Frm_CpCalculateResult(BLL);
            // ShowDialog keeps this window inactive until the result window closes. No
            // DialogResult is set afterwards, so the settings dialog stays open.
            f.ShowDialog();
        }
    }
}
