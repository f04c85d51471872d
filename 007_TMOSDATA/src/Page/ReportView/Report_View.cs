using System.Windows.Controls;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DATA.Page.MulPointViews;

namespace TMOS_DATA.Page.ReportView
{
    /// <summary>
    /// 报表视图：the report page of the main window, the chart pages of MulPointMainView over the
    /// ReportBLL.
    /// </summary>
    public class Report_View : UserControl
    {
        public ReportBLL ReportBLL { get; }

        public MulPointMainView MainView { get; }

        public Report_View(ReportBLL reportBLL)
        {
            ReportBLL = reportBLL;
            MainView = new MulPointMainView(reportBLL);
            Content = MainView;
        }
    }
}
