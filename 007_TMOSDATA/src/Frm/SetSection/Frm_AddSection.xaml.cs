/*
 * Modal dialog for adding a section. OK and Cancel set DialogResult, which closes the window and
 * becomes the ShowDialog result; Frm_SetSection calls BLL.Add only on true.
 */
using QuariLor;
using System.Windows;
using System.Windows.Controls;
using VELVIVIK.Page.Map;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.SetSection
{
    /// <summary>
    /// Frm_AddSection.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_AddSection : Window
    {
        public SetSectionBLL BLL { get => bLL; set => bLL = value; }
        private SetSectionBLL bLL;
        /// <summary>
        /// Keeps the caller's SetSectionBLL; the parameterless constructor leaves it null and does
        /// not call SetRenderMode.
        /// </summary>
        public Frm_AddSection(SetSectionBLL bLL)
        {
            this.BLL = bLL;
            InitializeComponent(); MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
        }
        public Frm_AddSection()
        {
            InitializeComponent();
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
