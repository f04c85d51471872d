/*
 * Converts a chart's series type to a selector index and back, and builds a view that places six
 * chart viewers into their hosts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms.DataVisualization.Charting;
using TMOS_BLL;

namespace TMOS_DATA.Page.MulPointViews
{
    public class SeriesChartTypeToSelectCnvt : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Spline maps to 0 and every other series type maps to 1. Going back, 0 gives Spline
            // and any other index gives Line, so Column becomes 1 and then Line.
            if ((System.Windows.Forms.DataVisualization.Charting.SeriesChartType)value == System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Spline) 
                 return 0;
                return 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((int)value == 0)
                return SeriesChartType.Spline;
            return SeriesChartType.Line;
        }
    }
    /// <summary>
    /// MulPointMulCycOrglData.xaml 的交互逻辑
    /// </summary>
    public partial class MulPointMulCycOrglData : BaseMulPointMulCycOrglData, IChartViews
    {
        public MulPointMulCycOrglData()
        {
            // The viewers are set as children only after InitializeComponent has created the host
            // elements.
            this.InitializeComponent();
            This_dHar_ChartView.Child = this_dHar_chartViewer;
            This_dVar_ChartView.Child = this_dVar_chartViewer;
            This_dSd_ChartView.Child = this_dSd_chartViewer;

            Ac_dHar_ChartView.Child = ac_dHar_chartViewer;
            Ac_dVar_ChartView.Child = ac_dVar_chartViewer;
            Ac_dSd_ChartView.Child = ac_dSd_chartViewer;
        }
    }
}
