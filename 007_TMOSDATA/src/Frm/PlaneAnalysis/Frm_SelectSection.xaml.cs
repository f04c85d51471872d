/*
 * Modal dialog over a PlaneAnalysisBLL for choosing a section, built the same way as the
 * main-direction dialog.
 */
using Microsoft.Win32;
using MyUiLibrary;
using MyUiLibrary.WPF;
using QuariLor;
using System.Windows;
using TMOS_BLL.DataBrowseBLL.PlaneAnalysis;

namespace TMOS_DATA.Frm.PlaneAnalysis
{
    /// <summary>
    /// Frm_SelectSection.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SelectSection : Window
    {
        private PlaneAnalysisBLL bLL;

        public PlaneAnalysisBLL BLL
        {
            get { return bLL; }
            set { bLL = value; }
        }

        public Frm_SelectSection(PlaneAnalysisBLL bLL)
        {
            this.BLL = bLL;
            InitializeComponent();
            WPFWindowExtend.SetRenderMode(this);
        }

        public Frm_SelectSection()
        {
            InitializeComponent();
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog when it was opened with ShowDialog; the
            // caller gets false here and true from OK.
            this.DialogResult = false;
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
