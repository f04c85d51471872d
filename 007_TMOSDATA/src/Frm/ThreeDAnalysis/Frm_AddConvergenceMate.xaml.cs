/*
 * Small tool window for convergence mates. The two add buttons only raise callbacks supplied by
 * the owner, while the remove button calls the BLL directly. A button whose callback is unset does
 * nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.DataBrowseBLL;

namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    /// <summary>
    /// Frm_AddConvergenceMate.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_AddConvergenceMate : Window
    {
        public ThreeDAnalysisBLL BLL { get; set; }
        public Frm_AddConvergenceMate(ThreeDAnalysisBLL bLL)
        {
            BLL = bLL;
            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
        }
        /// <summary>
        /// Leaves BLL null and skips SetRenderMode, so BLL must be assigned before the remove
        /// button is used.
        /// </summary>
        public Frm_AddConvergenceMate()
        {
            InitializeComponent();
        }

        public Action AddConvergenceMateCallBack { get; set; }
        public Action AddConvergenceMateByTunnelCallBack { get; set; }

        private void btn_AddConvergenceMate_Click(object sender, RoutedEventArgs e)
        {
            AddConvergenceMateCallBack?.Invoke();
        }

        private void btn_RemoveConvergenceMate_Click(object sender, RoutedEventArgs e)
        {
            BLL.RemoveConvergenceMate();
        }

        private void btn_AutoAddTunnelConvergenceMate_Click(object sender, RoutedEventArgs e)
        {
            AddConvergenceMateByTunnelCallBack?.Invoke();
        }
    }
}
