/*
 * Modal yes/no dialog whose choice is read from DialogResult, with an IsCleanCycData flag exposed
 * alongside it.
 */
using MyUiLibrary.WPF;
using System.Windows;

namespace TMOS_DATA.Page.ChView
{
    /// <summary>
    /// Frm_ConfirmRecalCh.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_ConfirmRecalCh : Window
    {
        public Frm_ConfirmRecalCh()
        {
            InitializeComponent();
            this.SetRenderMode();
        }
        public bool IsCleanCycData { get; set; }
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult ends a dialog shown with ShowDialog and gives the caller false;
            // OK below gives true.
            this.DialogResult = false;
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
