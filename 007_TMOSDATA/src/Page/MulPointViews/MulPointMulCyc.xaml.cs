/*
 * Places six chart viewers into their host containers in the constructor, named This and Ac for
 * dN, dE and dZ. When the axis type changes, it redraws through the inherited UpdateDisplay.
 */
using System;
using System.Windows.Forms.DataVisualization.Charting;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL;
using System.Windows.Threading;

namespace TMOS_DATA.Page.MulPointViews
{
    /// <summary>
    /// MulPointMulCyc.xaml 的交互逻辑
    /// </summary>
    public partial class MulPointMulCyc : BaseMulPointMulCyc, IChartViews
    {
        public MulPointMulCyc()
        {
            InitializeComponent();
            This_dN_ChartView.Child = this_dN_chartViewer;
            This_dE_ChartView.Child = this_dE_chartViewer;
            This_dZ_ChartView.Child = this_dZ_chartViewer;
            Ac_dN_ChartView.Child = ac_dN_chartViewer;
            Ac_dE_ChartView.Child = ac_dE_chartViewer;
            Ac_dZ_ChartView.Child = ac_dZ_chartViewer;
        }

        private async void cmb_AxisType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Selection changes while the view is hidden, including any raised during
            // InitializeComponent, are ignored.
            if (!this.IsVisible)return;
            await UpdateDisplay();
        }
    }
}
