/*
 * Modal dialog that offers one cycle number, 1 by default, and reports OK or Cancel through
 * DialogResult. The caller reads SelectedCyc after ShowDialog returns true.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMOS_DATA.Frm
{
    /// <summary>
    /// Frm_SelectOneCyc.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SelectOneCyc : Window
    {
        public int MaxCyc { get => maxCyc; set => maxCyc = value; }
        public int SelectedCyc { get => selectedCyc; set => selectedCyc = value; }

        private int maxCyc = 1;
        private int selectedCyc = 1;

        /// <summary>
        /// Both values are set before InitializeComponent, so they already hold maxC when the XAML
        /// loads; the selection starts at the last cycle.
        /// </summary>
        public Frm_SelectOneCyc(int maxC)
        {
            MaxCyc = maxC;
            SelectedCyc = maxC;
            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
        }
        /// <summary>
        /// Skips SetRenderMode and keeps both values at 1.
        /// </summary>
        public Frm_SelectOneCyc()
        {
            InitializeComponent();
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
