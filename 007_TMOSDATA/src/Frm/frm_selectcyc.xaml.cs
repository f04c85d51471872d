/*
 * Dialog for choosing cycles from a set filled at construction, either given directly or as the
 * range 1 to maxCyc, whose SelectedCycs the caller reads after OK.
 */
using MyUiLibrary.WPF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;


namespace TMOS_DATA.Frm
{
    /// <summary>
    /// Frm_SelectCyc.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SelectCyc : System.Windows.Window
    {
        public Frm_SelectCyc(int[] selectableCycs)
        {
            InitializeComponent();
            this.selectCyc.BLL.AddSelectableCyc(selectableCycs);
        }
        public Frm_SelectCyc(int maxCyc)
        {
            InitializeComponent();
            this.SetRenderMode();
            // Enumerable.Range gives 1 to maxCyc inclusive, so 4 yields 1, 2, 3, 4 and 0 yields
            // none; a negative maxCyc makes Range throw ArgumentOutOfRangeException.
            this.selectCyc.BLL.AddSelectableCyc(Enumerable.Range(1, maxCyc).ToArray());
        }
        public Frm_SelectCyc()
        {
            InitializeComponent();
        }


        /// <summary>
        /// 确认选择周期
        /// </summary>
        public List<int> SelectedCycs => this.selectCyc.BLL.SelectedCycs;
        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
