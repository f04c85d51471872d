/*
 * Lets the user choose how contour lines are produced, and writes the choice straight into the
 * IsUseTriangle flag on the main analysis window passed in. The combo box index and the flag map
 * both ways: index 0 means the triangle method and index 1 means the other method.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMOS_DATA.Frm.RegionalSettlementAnalysis
{
    /// <summary>
    /// Frm_ContourLineSetting.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_ContourLineSetting : Window
    {
        public Frm_RegionalSettlementAnalysisMainWindow BLL { get; set; }
        public Frm_ContourLineSetting()
        {
            InitializeComponent();
        }

        public Frm_ContourLineSetting(Frm_RegionalSettlementAnalysisMainWindow bLL)
        {
            // BLL is assigned before InitializeComponent and before the combo index is set,
            // because the selection handler writes to BLL.
            this.BLL = bLL;
            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
            cmb_CountorLineProductMethod.SelectedIndex = BLL.IsUseTriangle ? 0 : 1;
        }

        private void cmb_CountorLineProductMethod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The setting changes as soon as the selection changes, not when OK is pressed, so
            // Cancel does not undo it. OnStateChanged then raises this window's StateChanged
            // event.
            BLL.IsUseTriangle = cmb_CountorLineProductMethod.SelectedIndex == 0;
            OnStateChanged(e);
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
