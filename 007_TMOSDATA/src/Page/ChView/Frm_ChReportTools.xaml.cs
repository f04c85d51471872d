/*
 * Launcher popup over a CHViewBLL. Each button first closes the popup, then checks that a project
 * and task are selected, asks for periods where needed, and opens a chart window or runs a search.
 * SelectTwoCyc supplies the reference and current periods through a modal dialog. The four
 * suspect-move charts share ShowWithSuspectMovePoints, which awaits the business layer and hands
 * the suspect list to a window factory.
 */
using QuariLor;
using System.Windows;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DATA.Frm;

namespace TMOS_DATA.Page.ChView
{
    /// <summary>
    /// ChView的独立工具弹窗
    /// </summary>
    public partial class Frm_ChReportTools : Window
    {
        /// <summary>
        /// Set once by the constructor, before InitializeComponent, so every button handler can
        /// read it.
        /// </summary>
        CHViewBLL CHViewBLL { get; set; }

        /// <summary>
        /// 初始化<see cref="Frm_ChReportTools"/>
        /// </summary>
        /// <param name="cHViewBLL">测回表业务</param>
        public Frm_ChReportTools(CHViewBLL cHViewBLL)
        {
            CHViewBLL = cHViewBLL;
            InitializeComponent();
        }

        /// <summary>
        /// 2C、指标差、两盘距离差图
        /// </summary>
        private void btn_2CIndexError_Click(object sender, RoutedEventArgs e)
        {
            // The handler keeps running after Close, and the window it opens stands on its own
            // rather than being tied to this popup.
            Close();
            if (CHViewBLL.SelectProj == null || CHViewBLL.Task == null)
            {
                return;
            }
            new Frm_2CIndexError(CHViewBLL).Show();
        }

        /// <summary>
        /// 参考期与测量期的移动排名图
        /// </summary>
        private void btn_MoveRank_Click(object sender, RoutedEventArgs e)
        {
            Close();
            if (!SelectTwoCyc(out int baseCyc, out int thisCyc))
            {
                return;
            }
            // The ranks between the reference period and the current period feed the chart
            // together with the study points.
            var ranks = CHViewBLL.GetMoveRanks(baseCyc, thisCyc);
            new Frm_RankMoveMap(ranks, CHViewBLL.GetStuyPoints()).Show();
        }

        /// <summary>
        /// 参考期与测量期的角度矢量之差（疑似移动点）
        /// </summary>
        private void btn_dVD_Click(object sender, RoutedEventArgs e)
        {
            // Only the factory differs among the four suspect-move buttons. baseCyc and thisCyc
            // are passed to every factory, though not all of them use the values.
            ShowWithSuspectMovePoints((baseCyc, thisCyc, dvds) => new Frm_dVDChart(dvds, baseCyc, thisCyc, CHViewBLL.Task));
        }

        /// <summary>
        /// 参考期与测量期的移动排名与距离差图
        /// </summary>
        private void btn_dSd_Click(object sender, RoutedEventArgs e)
        {
            ShowWithSuspectMovePoints((baseCyc, thisCyc, dvds) => new Frm_dSdChart(CHViewBLL.GetMoveRanks(baseCyc, thisCyc), CHViewBLL.GetStuyPoints(), dvds));
        }

        /// <summary>
        /// 参考期与测量期的平面热力图
        /// </summary>
        private void btn_HorHeatMap_Click(object sender, RoutedEventArgs e)
        {
            ShowWithSuspectMovePoints((baseCyc, thisCyc, dvds) => new Frm_HorHeatMap(CHViewBLL.GetStuyPoints(), dvds));
        }

        /// <summary>
        /// 参考期与测量期的竖向热力图
        /// </summary>
        private void btn_VerHeatMap_Click(object sender, RoutedEventArgs e)
        {
            ShowWithSuspectMovePoints((baseCyc, thisCyc, dvds) => new Frm_VerHeatMap(CHViewBLL.GetStuyPoints(), dvds));
        }

        /// <summary>
        /// 选择参考期和测量期，检索疑似移动点，再打开 create 给出的窗口
        /// </summary>
        private async void ShowWithSuspectMovePoints(System.Func<int, int, System.Collections.Generic.List<TMOS_BLL.Model.PointdOrgld>, Window> create)
        {
            // This is async void because it is only reached from click handlers.
            Close();
            if (!SelectTwoCyc(out int baseCyc, out int thisCyc))
            {
                return;
            }
            // The UI stays responsive while the search runs. A failed result shows its message and
            // opens nothing.
            var res = await CHViewBLL.GetSuspectMovePointAsync(baseCyc, thisCyc);
            if (!res.IsSuccess)
            {
                MessageBox.Show(res.ErrorMessage);
                return;
            }
            // Item1 of the result content is the suspect point list; the remaining items are not
            // used here.
            create(baseCyc, thisCyc, res.Content.Item1).Show();
        }

        /// <summary>
        /// 按查询条件（周期范围、点、测站）检索测回表
        /// </summary>
        private void btn_Search_Click(object sender, RoutedEventArgs e)
        {
            Close();
            if (CHViewBLL.SelectProj == null || CHViewBLL.Task == null)
            {
                return;
            }
            var frm = new Frm_SetSearchCondition(CHViewBLL.SelectProj, CHViewBLL.Task);
            // GetValueOrDefault turns a null dialog result into false, so the search runs only
            // after an explicit OK.
            if (frm.ShowDialog().GetValueOrDefault())
            {
                CHViewBLL.Search(frm.BLL.SearchCondition);
            }
        }

        /// <summary>
        /// 选择参考期和测量期
        /// </summary>
        private bool SelectTwoCyc(out int baseCyc, out int thisCyc)
        {
            // Out values must be assigned on every path. They are zero whenever false is returned,
            // and callers do not read them in that case.
            baseCyc = thisCyc = 0;
            if (CHViewBLL.SelectProj == null || CHViewBLL.Task == null)
            {
                return false;
            }
            // TheMaxCYC bounds the periods that can be chosen. The two labels are the localised
            // words for the reference and current period.
            Frm_SelectTwoCyc frm = new Frm_SelectTwoCyc(CHViewBLL.TheMaxCYC, FormatHelper.GetWord("ReferencePeroid") + ": ", FormatHelper.GetWord("CurrentPeroid") + ": ");
            if (!frm.ShowDialog().GetValueOrDefault())
            {
                return false;
            }
            baseCyc = frm.SelectedCyc1;
            thisCyc = frm.SelectedCyc2;
            return true;
        }
    }
}
