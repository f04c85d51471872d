/*
 * Modal OK/Cancel dialog holding a SetSectionBLL. Each button sets DialogResult, which closes the
 * window and becomes the value ShowDialog returns.
 */
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.DataBrowseBLL;

namespace TMOS_DATA.Frm.SetSection
{
    /// <summary>
    /// Frm_AddSectionSet.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_AddSectionSet : Window
    {
        public SetSectionBLL BLL { get => bLL; set => bLL = value; }
        private SetSectionBLL bLL;
        public Frm_AddSectionSet(SetSectionBLL bLL)
        {
            this.BLL = bLL; 
            InitializeComponent(); MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
        }
        /// <summary>
        /// Leaves BLL null and does not call SetRenderMode.
        /// </summary>
        public Frm_AddSectionSet()
        {
            InitializeComponent();
        }
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult= true;
        }
    }
}
