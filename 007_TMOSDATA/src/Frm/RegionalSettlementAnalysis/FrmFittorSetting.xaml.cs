/*
 * A modal settings dialog that keeps a settlement-analysis BLL object and the main analysis window
 * in public properties, where the window and its caller can reach them. Its OK and Cancel buttons
 * only set DialogResult, which closes the dialog and makes ShowDialog return true or false.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMOS_DATA.Frm.RegionalSettlementAnalysis
{
    /// <summary>
    /// Frm_FittorSetting.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_FittorSetting : Window
    {
        public TMOS_BLL.DataBrowseBLL.RegionalSettlementAnalysisBLL BLL { get; set; }
        public Frm_RegionalSettlementAnalysisMainWindow MBLL { get; set; }
        public Frm_FittorSetting(TMOS_BLL.DataBrowseBLL.RegionalSettlementAnalysisBLL bLL, Frm_RegionalSettlementAnalysisMainWindow mbll)
        {
            BLL = bLL;
            MBLL = mbll;
            this.InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
        }
        /// <summary>
        /// The parameterless constructor leaves BLL and MBLL null and skips the render-mode call.
        /// </summary>
        public Frm_FittorSetting()
        {
            this.InitializeComponent();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
