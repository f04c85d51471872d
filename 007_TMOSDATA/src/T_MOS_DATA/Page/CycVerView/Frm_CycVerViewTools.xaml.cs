/*
 * Popup of tools for the cycle deformation view: a point search, a heat map and a
 * calculation-accuracy report. Each button closes this popup first, then opens its own dialog
 * using the CYCVBLL passed in by the caller. The host view must set GetSelectedRowsHandler and
 * DataViewGroupByColumnHandler before the search is used, because both are called without a null
 * check. They let the search read the grid's current selection and regroup the grid afterwards.
 */
using MyUiLibrary.CSS;
using MyUiLibrary.WPF;
using QuariLor;
using AlveTix;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.ExcelReport;
using TMOS_DATA.Page.CycVerView;

namespace TMOS_DATA.Page.CycVerView
{
    /// <summary>
    /// CycView的独立工具弹窗
    /// </summary>
    public partial class Frm_CycVerViewTools : Window
    {
        /// <summary>
        /// 获取选择行
        /// </summary>
        public Func<List<DataRow>> GetSelectedRowsHandler { get; set; }

        /// <summary>
        /// 分组列表单
        /// </summary>
        public Action<string> DataViewGroupByColumnHandler { get; set; }
        /// <summary>
        /// The table business object is shared with the host view; searches run through it change
        /// the data the host displays.
        /// </summary>
        CYCVBLL CYCVBLL { get; set; }
        /// <summary>
        /// 初始化<see cref="Frm_CycVerViewTools"/>
        /// </summary>
        /// <param name="cYCVBLL">表业务</param>
        public Frm_CycVerViewTools(CYCVBLL cYCVBLL)
        {
            CYCVBLL = cYCVBLL;
            InitializeComponent();
        }


        #region Data_Change
        /// <summary>
        /// 按测点名搜索事件
        /// </summary>
        /// <param name="sender">触发者</param>
        /// <param name="e">参数</param>
        private void btn_Search_Click(object sender, RoutedEventArgs e)
        {
            // Close hides the popup, but the method keeps running, so the dialogs below open after
            // the popup has gone.
            Close();
            if (CYCVBLL.SelectProj == null || CYCVBLL.Task == null)
            {
                return;
            }
            TMOS_DATA.Frm.Frm_SearchPoint frm;
            // The point list is searched by POINT_NAME. The cycle range starts at the BLL's
            // current selection and is limited by TheMaxCYC.
            frm = new TMOS_DATA.Frm.Frm_SearchPoint(CYCVBLL.SelectPoints, "POINT_NAME", CYCVBLL.TheMaxCYC)
            {
                IsCycSelectable = true,
                SelectMaxCyc = CYCVBLL.SelectMaxCyc,
                SelectMinCyc = CYCVBLL.SelectMinCyc
            };

            // Matching is a case-sensitive substring test on the point name.
            frm.FiltFunction = (str, obj) =>
            {
                SelectedPoint SelectedPoint = obj as SelectedPoint;
                return SelectedPoint.POINT_NAME.Contains(str);
            };
            // If grid rows are selected, the first row's PointId is looked up among SelectPoints
            // to prefill the search text. If no point matches, the text is left empty.
            var rows = GetSelectedRowsHandler();
            if (rows.Count > 0)
            {
                var pid = Convert.ToInt64(rows[0]["PointId"]);
                var point = CYCVBLL.SelectPoints.FirstOrDefault(t => t.ID == pid);
                if (point != null)
                {
                    frm.SetSearchText(point.POINT_NAME);
                }
            }
            // Only the first confirmed point is searched, over the cycle range chosen in the
            // dialog. After the search finishes, the grid is grouped by StationName.
            frm.OnConfirmSelection = async (selections) =>
            {
                if (selections.Count == 0)
                {
                    return;
                }
                await CYCVBLL.SearchAsync(selections[0] as SelectedPoint, frm.SelectMinCyc, frm.SelectMaxCyc);
                DataViewGroupByColumnHandler("StationName");
            };
            frm.ShowDialog();
        }
        #endregion

        #region Tools
        /// <summary>
        /// 弹出热图窗事件
        /// </summary>
        /// <param name="sender">触发者</param>
        /// <param name="e">参数</param>
        private void btn_HeatMap_Click(object sender, RoutedEventArgs e)
        {
            Close();
            Frm_HeatMapSelection frm_HeatMapSelection = new Frm_HeatMapSelection(CYCVBLL.TheMaxCYC);
            if (frm_HeatMapSelection.ShowDialog() != true)
            {
                return;
            }

            // If ListRange fails for the chosen cycle, no heat map is shown.
            if (!CYCVBLL.ListRange(frm_HeatMapSelection.SelectedCyc, out var Data))
            {
                return;
            }

            // The heat map opens non-modally, so it can stay open alongside the view.
            Frm_CycVerHeatMap frm = new Frm_CycVerHeatMap(Data, frm_HeatMapSelection.EffectRadius);
            frm.Show();
        }

        /// <summary>
        /// 检查偏差事件
        /// </summary>
        /// <param name="sender">触发者</param>
        /// <param name="e">参数</param>
        private async void btn_CheckCalAcc_Click(object sender, RoutedEventArgs e)
        {
            Close();
            if (CYCVBLL.SelectProj == null || CYCVBLL.Task == null)
            {
                return;
            }
            Frm_OutputCycCalAbornomalReportSetting frm = new Frm_OutputCycCalAbornomalReportSetting(CYCVBLL.TheMaxCYC);

            if (frm.ShowDialog() != true)
            {
                return;
            }
            // Reports are written to a temp folder under the application base directory. If that
            // folder cannot be prepared, the error is shown and nothing is exported.
            string dir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp");
            var res = FileHelper.CheckDirectory(dir);
            if (!res.IsSuccess)
            {
                MessageBox.Show(res.ErrorMessage);
                return;
            }
            CalAccCheckExcel excel = new CalAccCheckExcel();
            if (frm.IsUseSelfDefineThreshold)
            {
                // The threshold is passed as text only when the user chose a custom one; otherwise
                // UserData is left unset.
                excel.UserData = frm.Threshold.ToString();
            }

            excel.FileDir = dir;
            excel.SelectProject = CYCVBLL.SelectProj;
            // AdjustorName is set on the clone, not on CYCVBLL.Task, so the report uses the
            // selected calculation method's adjustor class.
            var taskClone = CYCVBLL.Task.Clone();
            taskClone.AdjustorName = CYCVBLL.SelectedCalMethod.AdjustorClassName;
            excel.SelectTask = taskClone;
            excel.SelectStartCyc = frm.SelectedCyc1;
            excel.SelectEndCyc = frm.SelectedCyc2;

            CommonExecuteResult<List<string>> outputRes = await excel.OutPut();
            if (outputRes.IsSuccess && outputRes.Content.Count > 0)
            {
                // Explorer opens the folder with the first output file highlighted. Nothing opens
                // if the export failed or produced no files.
                Process.Start("Explorer.exe", @"/select," + outputRes.Content[0]);
            }
        }
        #endregion


    }
}
