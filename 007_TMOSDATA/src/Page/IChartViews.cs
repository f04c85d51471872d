using System;
using System.Threading.Tasks;
using System.Windows.Forms.DataVisualization.Charting;
using TMOS_BLL.DataBrowseBLL;

namespace TMOS_DATA.Page
{
    /// <summary>
    /// 报表图表页：BaseReportMainView creates every type implementing it from the exe, hands it
    /// the ReportBLL, lists it by ChartViewName and copies its selection needs when it is shown.
    /// </summary>
    public interface IChartViews
    {
        ReportBLL BLL { get; set; }
        string ChartViewName { get; }
        string Tip { get; }
        bool NeedSelectSingleCyc { get; }
        bool NeedSelectMulPoint { get; }
        bool NeedSelectSinglePoint { get; }
        bool CanSetChartType { get; }
        SeriesChartType SeriesChartType { get; set; }
        event Action<string, object> MsgBroadCastEvent;
        /// <summary>
        /// 绘制数据
        /// </summary>
        Task UpdateDisplay();
    }
}
