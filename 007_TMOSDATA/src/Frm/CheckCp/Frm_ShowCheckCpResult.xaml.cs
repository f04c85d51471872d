/*
 * Displays log text for a CheckCotrolPointBLL. The constructor subscribes to its
 * LogBroadCastEvent, and each message is appended to txt_Re, which is then scrolled to the end.
 * The check windows create it before starting a check so that the check's messages land here.
 */
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.DataBrowseBLL.CheckControlPoint;
using MyUiLibrary.WPF;
using QuariLor;

namespace TMOS_DATA.Frm.CheckCp
{
    /// <summary>
    /// Frm_ShowCheckCpResult.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_ShowCheckCpResult : Window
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

        public Frm_ShowCheckCpResult()
        {
            InitializeComponent();
        }
        public Frm_ShowCheckCpResult(CheckCotrolPointBLL bLL)
        {
            this.BLL = bLL;
            InitializeComponent();
            //设置呈现模式
            this.SetRenderMode();
            BLL.LogBroadCastEvent += BLL_LogBroadCastEvent;
        }

        private void BLL_LogBroadCastEvent(string Msg, object Sender = null)
        {
            // Messages are appended as given, so any line breaks must come from the BLL.
            txt_Re.AppendText(Msg);
            txt_Re.ScrollToEnd();
        }
    }
}
