using System;
using System.Windows.Controls;
using System.Windows.Forms.DataVisualization.Charting;
using TMOS_BLL.DataBrowseBLL;

namespace TMOS_DATA.Page.MulPointViews
{
    /// <summary>
    /// 图表页基类：what a report chart page tells its host (name, tip, which selections it needs,
    /// whether the series type can be set) and the ReportBLL it draws from. The pages set these
    /// in their constructors.
    /// </summary>
    public class BaseChartView : UserControl
    {
        public ReportBLL BLL { get; set; }
        public string ChartViewName { get; protected set; } = string.Empty;
        public string Tip { get; protected set; } = string.Empty;
        public bool NeedSelectSingleCyc { get; protected set; }
        public bool NeedSelectRangeCyc { get; protected set; }
        public bool NeedSelectMulPoint { get; protected set; }
        public bool NeedSelectSinglePoint { get; protected set; }
        public bool CanSetChartType { get; protected set; }
        public SeriesChartType SeriesChartType { get; set; } = SeriesChartType.Line;

        public event Action<string, object> MsgBroadCastEvent;
    }
}
