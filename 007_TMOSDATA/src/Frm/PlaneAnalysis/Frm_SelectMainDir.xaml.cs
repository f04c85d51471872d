/*
 * Modal dialog over a PlaneAnalysisBLL for choosing a main direction. OK and Cancel only set
 * DialogResult, which closes a window shown with ShowDialog and returns true or false to the
 * caller.
 */
using FormatHelper = QuariLor.FormatHelper;
using MyUiLibrary;
using MyUiLibrary.WPF;
using System.Windows;
using PPR = AlveTix.OtherModel;
using TMOS_BLL.DataBrowseBLL.PlaneAnalysis;

namespace TMOS_DATA.Frm.PlaneAnalysis
{
    /// <summary>
    /// Frm_SelectMainDir.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SelectMainDir
    {
        private PlaneAnalysisBLL bLL;

        public PlaneAnalysisBLL BLL
        {
            get { return bLL; }
            set { bLL = value; }
        }

        public Frm_SelectMainDir(PlaneAnalysisBLL bLL)
        {
            // Assigns the backing field directly, with the same effect as setting BLL.
            this.bLL = bLL;
            InitializeComponent();
            WPFWindowExtend.SetRenderMode(this);
        }

        public Frm_SelectMainDir()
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
