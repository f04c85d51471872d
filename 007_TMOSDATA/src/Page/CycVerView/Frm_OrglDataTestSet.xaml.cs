/*
 * Dialog that carries a CYCVBLL, exposed as BLL, and closes with DialogResult true from OK or
 * false from Cancel. The caller reads that result from ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.OperationBLL;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using MyUiLibrary.WPF;

namespace TMOS_DATA.Page.CycVerView
{
    /// <summary>
    /// Frm_OrglDataTestSet.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_OrglDataTestSet : Window
    {
        public CYCVBLL BLL { get => bLL; set => bLL = value; }
        private CYCVBLL bLL;

        /// <summary>
        /// BLL is assigned before InitializeComponent, so it is already set when the XAML content
        /// loads.
        /// </summary>
        public Frm_OrglDataTestSet(CYCVBLL bLL)
        {
            BLL = bLL;
            this.InitializeComponent();
            this.SetRenderMode();
        }

        public Frm_OrglDataTestSet()
        {
            this.InitializeComponent();

        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult= true; 
        }
    }
}
