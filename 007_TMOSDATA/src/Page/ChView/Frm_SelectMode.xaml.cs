/*
 * Dialog offering five analyses, one per button. Each handler sets DialogResult to true, which
 * closes a window shown with ShowDialog, then runs the caller's matching callback if one was
 * assigned; an unset callback just closes the dialog.
 */
using MyUiLibrary.WPF;
using System;
using System.Windows;

namespace TMOS_DATA.Page.ChView
{
    /// <summary>
    /// Frm_SelectMode.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SelectMode : Window
    {
        /// <summary>
        /// Assigned by the caller before showing; each is null-checked when its button is clicked.
        /// </summary>
        public Action DVdAnalysis { get; set; }
        public Action DSdAnalysis { get; set; }
        public Action VerHeatMap { get; set; }
        public Action HorHeatMap { get; set; }
        public Action ICPAnalysis { get; set; }
        public Frm_SelectMode()
        {
            InitializeComponent();
            WPFWindowExtend.SetRenderMode(this);
        }

        private void btn_dvd_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult throws InvalidOperationException if the window was not opened
            // with ShowDialog, so the callback would not run.
            this.DialogResult = true;
            this.DVdAnalysis?.Invoke();
        }
        private void btn_dsd_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.DSdAnalysis?.Invoke();
        }

        private void btn_VerHeatMap_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.VerHeatMap?.Invoke();
        }

        private void btn_HorHeatMap_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.HorHeatMap?.Invoke();
        }

        private void btn_ICPRadius_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.ICPAnalysis?.Invoke();
        }
    }
}
