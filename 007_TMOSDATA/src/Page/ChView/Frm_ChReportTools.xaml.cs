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
            var ranks = CHViewBLL.GetMoveRanks(baseCyc, thisCyc);
            new Frm_RankMoveMap(ranks, CHViewBLL.GetStuyPoints()).Show();
        }

        /// <summary>
        /// 参考期与测量期的角度矢量之差（疑似移动点）
        /// </summary>
        private async void btn_dVD_Click(object sender, RoutedEventArgs e)
        {
            Close();
            if (!SelectTwoCyc(out int baseCyc, out int thisCyc))
            {
                return;
            }
            var res = await CHViewBLL.GetSuspectMovePointAsync(baseCyc, thisCyc);
            if (!res.IsSuccess)
            {
                MessageBox.Show(res.ErrorMessage);
                return;
            }
            new Frm_dVDChart(res.Content.Item1, baseCyc, thisCyc, CHViewBLL.Task).Show();
        }

        /// <summary>
        /// 选择参考期和测量期
        /// </summary>
        private bool SelectTwoCyc(out int baseCyc, out int thisCyc)
        {
            baseCyc = thisCyc = 0;
            if (CHViewBLL.SelectProj == null || CHViewBLL.Task == null)
            {
                return false;
            }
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
