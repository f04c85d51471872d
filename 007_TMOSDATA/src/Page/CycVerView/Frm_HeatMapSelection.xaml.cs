/*
 * Dialog that lets the user choose a cycle up to a maximum and a heat map effect radius, and
 * reports the outcome through DialogResult from its OK and Cancel buttons. The selected cycle
 * starts at the maximum.
 */
using System.Windows;
using System.Windows.Controls;
using MyUiLibrary.WPF;

namespace TMOS_DATA.Page.CycVerView
{
    /// <summary>
    /// Frm_HeatMapSelection.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_HeatMapSelection : Window
    {
        /// <summary>
        /// Static, so a radius set in one dialog carries over to later instances in the same
        /// process; it starts at 8.
        /// </summary>
        static double effectRadius = 8;
        public Frm_HeatMapSelection(int maxC)
        {
            this.MaxCyc= maxC;
            this.SelectedCyc = maxC;
            this.InitializeComponent();
            this.SetRenderMode();
        }

        public Frm_HeatMapSelection()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// MaxCyc and SelectedCyc stay at 1 when the parameterless constructor is used.
        /// </summary>
        public int MaxCyc { get => maxCyc; set => maxCyc = value; }
        public int SelectedCyc { get => selectedCyc; set => selectedCyc = value; }
        int maxCyc = 1;
        int selectedCyc = 1;
        public double EffectRadius { get => effectRadius; set => effectRadius = value; }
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
