/*
 * Station picker for recalculation that lists the given stations in a multi-select view. The
 * caller reads IsJustCalSpecificStations and GetChoosedStations once the dialog closes.
 */
using MyUiLibrary.WPF;
using System.Collections.Generic;
using System.Windows.Controls;
using TMOS_BLL;
using static MyUiLibrary.WPF.WPFWindowExtend;

namespace TMOS_DATA.Page.CycView
{
    public partial class Frm_chooseReCalStations
    {
        /// <summary>
        /// Defaults to false, and no member of this class changes it.
        /// </summary>
        public bool IsJustCalSpecificStations { get; set; } = false;
        public Frm_chooseReCalStations(List<PointNameID> stations)
        {
            InitializeComponent();
            this.SetRenderMode();

            seletMultiView.AddSelections(stations, true);
        }

        public Frm_chooseReCalStations()
        {
            InitializeComponent();
        }

        public List<PointNameID> GetChoosedStations()
        {
            // Returns the view's current selection typed as PointNameID, whatever the dialog
            // result was.
            return seletMultiView.GetSelections<PointNameID>();
        }

        private void btn_OK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void btn_Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
