/*
 * A modal heat-map settings dialog that keeps the main analysis window in a property named BLL.
 * Its OK and Cancel buttons set DialogResult to true or false, which closes the dialog.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMOS_DATA.Frm.RegionalSettlementAnalysis
{
    /// <summary>
    /// Frm_HeatMapSetting.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_HeatMapSetting : Window
    {
        public Frm_RegionalSettlementAnalysisMainWindow BLL { get; set; }
        /// <summary>
        /// This constructor leaves BLL null and skips the render-mode call.
        /// </summary>
        public Frm_HeatMapSetting()
        {
            this.InitializeComponent();
        }
        public Frm_HeatMapSetting(Frm_RegionalSettlementAnalysisMainWindow bLL)
        {
            BLL = bLL;
            this.InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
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
