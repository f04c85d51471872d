/*
 * Launcher popup over a CYCViewBLL for period-table tools. Point search and point filter share
 * ShowSearchPoint, which opens a point picker seeded with the current cycle range and runs an
 * async BLL call once the user confirms. The heat-map button asks for a cycle and a radius first.
 * Save-as opens a modal dialog with the study point provider. Every handler closes the popup
 * before continuing with its own dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.OperationBLL;
using TMOS_DATA.Frm;
using TMOS_DATA.Page.CycVerView;

namespace TMOS_DATA.Page.CycView
{
    /// <summary>
    /// CycView的独立工具弹窗
    /// </summary>
    public partial class Frm_CycViewTools : Window
    {
        CYCViewBLL CYCViewBLL { get; set; }

        IStudyPointProvider StudyPointProvider { get; set; }

        /// <summary>
        /// 初始化<see cref="Frm_CycViewTools"/>
        /// </summary>
        /// <param name="cYCViewBLL">周期表业务</param>
        /// <param name="studyPointProvider">测点提供者（另存为用）</param>
        public Frm_CycViewTools(CYCViewBLL cYCViewBLL, IStudyPointProvider studyPointProvider)
        {
            CYCViewBLL = cYCViewBLL;
            StudyPointProvider = studyPointProvider;
            InitializeComponent();
        }

        #region Data_Change
        /// <summary>
        /// 按测点名搜索：一个点，选择的周期范围
        /// </summary>
        private void btn_Search_Click(object sender, RoutedEventArgs e)
        {
            Close();
            // Search uses only the first selected point. ShowSearchPoint skips empty selections,
            // so index 0 always exists here.
            ShowSearchPoint((frm, selections) => CYCViewBLL.SearchAsync(selections[0] as SelectedPoint, frm.SelectMinCyc, frm.SelectMaxCyc));
        }

        /// <summary>
        /// 按测点筛选：所选的全部点，选择的周期范围
        /// </summary>
        private void btn_Filt_Click(object sender, RoutedEventArgs e)
        {
            Close();
            // OfType drops any selection that is not a SelectedPoint and passes on all the rest.
            ShowSearchPoint((frm, selections) => CYCViewBLL.FiltAsync(selections.OfType<SelectedPoint>(), frm.SelectMinCyc, frm.SelectMaxCyc));
        }

        /// <summary>
        /// 选点窗：确认了至少一个点时，以所选的点和周期范围运行<paramref name="onConfirm"/>
        /// </summary>
        private void ShowSearchPoint(Func<Frm_SearchPoint, List<object>, Task> onConfirm)
        {
            if (CYCViewBLL.SelectProj == null || CYCViewBLL.Task == null)
            {
                return;
            }
            // Picker items come from SelectPoints, labelled by POINT_NAME, with cycles up to
            // TheMaxCYC. The range starts at the BLL's current minimum and maximum.
            var frm = new Frm_SearchPoint(CYCViewBLL.SelectPoints, "POINT_NAME", CYCViewBLL.TheMaxCYC)
            {
                IsCycSelectable = true,
                SelectMaxCyc = CYCViewBLL.SelectMaxCyc,
                SelectMinCyc = CYCViewBLL.SelectMinCyc
            };
            // The filter keeps names containing the typed text. string.Contains is ordinal and
            // case-sensitive, so "P1" matches "P12" but not "p1".
            frm.FiltFunction = (str, obj) =>
            {
                SelectedPoint SelectedPoint = obj as SelectedPoint;
                return SelectedPoint.POINT_NAME.Contains(str);
            };
            // An empty selection does nothing. Otherwise the caller's action receives the picker,
            // for its chosen cycle range, and the selections.
            frm.OnConfirmSelection = async (selections) =>
            {
                if (selections.Count == 0)
                {
                    return;
                }
                await onConfirm(frm, selections);
            };
            // The call is modal, so this method returns only after the picker closes.
            frm.ShowDialog();
        }
        #endregion

        #region Tools
        /// <summary>
        /// 弹出热图窗（CAD）
        /// </summary>
        private void btn_HeatMap_Click(object sender, RoutedEventArgs e)
        {
            Close();
            Frm_HeatMapSelection frm_HeatMapSelection = new Frm_HeatMapSelection(CYCViewBLL.TheMaxCYC);
            // Comparing with != true treats a null result the same as false.
            if (frm_HeatMapSelection.ShowDialog() != true)
            {
                return;
            }
            // When ListRange reports false, no heat map opens.
            if (!CYCViewBLL.ListRange(frm_HeatMapSelection.SelectedCyc, out var Data))
            {
                return;
            }
            new Frm_VerHeatMapCad(Data, frm_HeatMapSelection.EffectRadius).Show();
        }

        /// <summary>
        /// 周期数据另存为
        /// </summary>
        private void btn_SaveAs_Click(object sender, RoutedEventArgs e)
        {
            Close();
            if (CYCViewBLL.SelectProj == null || CYCViewBLL.Task == null)
            {
                return;
            }
            // The save-as dialog receives the provider passed to this popup's constructor.
            new Frm_SaveAs(CYCViewBLL, StudyPointProvider).ShowDialog();
        }
        #endregion
    }
}
