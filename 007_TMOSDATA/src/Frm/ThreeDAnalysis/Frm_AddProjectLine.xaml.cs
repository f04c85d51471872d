/*
 * Tool window for projection lines. The pick-line and pick-on-graph buttons raise callbacks so the
 * owner can start an interactive pick. Delete, add-point and remove-point call the BLL at once. A
 * button whose callback is unset does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.DataBrowseBLL;

namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    /// <summary>
    /// Frm_AddProjectLine.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_AddProjectLine : Window
    {
        public ThreeDAnalysisBLL BLL { get; set; }
        public Frm_AddProjectLine(ThreeDAnalysisBLL bLL)
        {
            BLL = bLL;
            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
        }
        /// <summary>
        /// Leaves BLL null, so the three BLL buttons need it assigned first.
        /// </summary>
        public Frm_AddProjectLine()
        {
            InitializeComponent();
        }

        public Action OnAddPointToProjectionCallBack { get; set; }
        public Action OnPickProjectLineCallBack { get; set; }

        private void btn_addProjectLine_Click(object sender, RoutedEventArgs e)
        {
            OnPickProjectLineCallBack?.Invoke();
        }

        private void btn_deleteProjectLine_Click(object sender, RoutedEventArgs e)
        {
            BLL.DeleteProjectLine();
        }

        /// <summary>
        /// Acts on whatever the BLL currently holds; this window passes no point.
        /// </summary>
        private void btn_AddPointToPjLine_Click(object sender, RoutedEventArgs e)
        {
            BLL.AddPointToProjectLine();
        }

        private void btn_RemoveFromPjLine_Click(object sender, RoutedEventArgs e)
        {
            BLL.RemovePointToProjectLine();
        }

        private void btn_PickUpOnGraph_Click(object sender, RoutedEventArgs e)
        {
            OnAddPointToProjectionCallBack?.Invoke();
        }
    }
}
