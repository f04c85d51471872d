/*
 * Lets the user pick which periods to recalculate and, optionally, a subset of stations. The
 * caller reads SelectedCycs, IsJustCalSpecificStations and ChooseStations after ShowDialog returns
 * true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using static MyUiLibrary.WPF.WPFWindowExtend;

namespace TMOS_DATA.Page.CycView
{
    /// <summary>
    /// Frm_RecalSelectCyc.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_RecalSelectCyc : System.Windows.Window
    {
        /// <summary>
        /// Reads straight through to the embedded selector's list, so it always reflects its
        /// current choice.
        /// </summary>
        public List<int> SelectedCycs => selectCyc.BLL.SelectedCycs;

        public CYCViewBLL BLL { get; set; }

        /// <summary>
        /// 是否仅仅计算指定测站(测站平差)
        /// </summary>
        public bool IsJustCalSpecificStations { get; set; } = false;

        public IEnumerable<PointNameID> ChooseStations { get; set; } = new List<PointNameID>();

        public Frm_RecalSelectCyc()
        {
            InitializeComponent();
        }

        public Frm_RecalSelectCyc(int maxCyc, CYCViewBLL bLL)
        {
            BLL = bLL;

            InitializeComponent();

            this.SetRenderMode();

            // Offers periods 1 through maxCyc; maxCyc 4 gives 1, 2, 3, 4, and maxCyc 0 gives none.
            selectCyc.BLL.AddSelectableCyc(Enumerable.Range(1, maxCyc).ToArray());
        }

        private void btn_OK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void btn_Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btn_selectCalStation_Click(object sender, RoutedEventArgs e)
        {
            var stations = this.BLL.GetStations();
            var frm = new Frm_chooseReCalStations(stations);
            frm.ShowDialog();

            // Both values are taken from the station dialog whether it was confirmed or cancelled.
            this.IsJustCalSpecificStations = frm.IsJustCalSpecificStations;
            this.ChooseStations = frm.GetChoosedStations();
        }
    }
}
