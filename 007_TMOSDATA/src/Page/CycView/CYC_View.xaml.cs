/*
 * Shows per-period (CYC) results from a CYCViewBLL and lets the user recalculate chosen periods,
 * copy selected rows into study-point true values, and open the tools and adjustor-argument
 * dialogs. The constructor builds one of two grids based on Config.OpenTMOSDataByCompatMode, and
 * every later grid access branches on the same flag. Data moves one way: the BLL raises
 * PropertyChanged for CycData or SelectedCalMethod, and the handler rebinds the grid or toggles
 * the adjustor-arguments button. Recalculation runs on a worker thread while a progress window
 * receives OnProgressChanged through the frm_DisplayProgress field.
 */
using TMOS_DATA.Page.CycView;
using MyUiLibrary;
using AlveTix.OtherModel;
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TMOS_DATA.Frm;
using TMOS_DATA.Page.CycView;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_BLL.OperationBLL;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using TMOS_DATA.Ctrl;
using TMOS_DATA.Frm;
using TMOS_DATA.Frm.CheckCp;
using TMOS_DATA.Frm.TaskCalSet;
using TMOS_BLL.Model;

namespace TMOS_DATA.Page.CycView
{
    /// <summary>
    /// CYC_View.xaml 的交互逻辑
    /// </summary>
    public partial class CYC_View : UserControl
    {
        public CYCViewBLL CYCViewBLL { get; set; }

        /// <summary>
        /// Only one of cycGridView and cycTable is created, chosen by
        /// Config.OpenTMOSDataByCompatMode in the constructor; the other stays null, so any code
        /// that touches them must test the same flag.
        /// </summary>
        DevGridView cycGridView;
        CycTable cycTable;

        /// <summary>
        /// 测站点真值数据
        /// </summary>
        IStudyPointProvider StudyPointProvider { get; set; }

        /// <summary>
        /// Plug-ins that can set extra adjustor arguments, loaded the first time SelectedCalMethod
        /// changes; if that load finds none, it is attempted again on the next change.
        /// </summary>
        List<ISetTaskExtraArgs> setTaskExtraArgs { get; } = new List<ISetTaskExtraArgs>(10);

        public CYC_View(CYCViewBLL cYCViewBLL, IStudyPointProvider studyPointProvider)
        {
            StudyPointProvider = studyPointProvider;
            this.CYCViewBLL = cYCViewBLL;
            InitializeComponent();

            //构建grid
            if (Config.OpenTMOSDataByCompatMode)
            {
                // Compat mode swaps the Cyc_View host out of the grid panel for a CycTable placed
                // in the same panel.
                gd_CycTable.Children.Remove(Cyc_View);
                gd_CycTable.Children.Add(cycTable = new CycTable());
            }
            else
            {
                // TopLevel = false lets the grid be embedded as the child of Cyc_View instead of
                // standing as its own window.
                cycGridView = new DevGridView();
                cycGridView.TopLevel = false;
                // Rows flagged as any of the four control-point kinds are drawn in red; each flag
                // is registered as its own condition, so a row matching any one of them is
                // highlighted.
                cycGridView.RegistHeightLightRowColditions(new HighLightCondition(System.Drawing.Color.Red).SetCondition(nameof(Cyc.IsControlPoint), true));
                cycGridView.RegistHeightLightRowColditions(new HighLightCondition(System.Drawing.Color.Red).SetCondition(nameof(Cyc.IsVerControlPoint), true));
                cycGridView.RegistHeightLightRowColditions(new HighLightCondition(System.Drawing.Color.Red).SetCondition(nameof(Cyc.IsThQsControlPoint), true));
                cycGridView.RegistHeightLightRowColditions(new HighLightCondition(System.Drawing.Color.Red).SetCondition(nameof(Cyc.IsAcQsControlPoint), true));
                Cyc_View.Child = cycGridView;
            }

            // Subscribed only after a grid exists, because the handler writes to cycGridView or
            // cycTable.
            CYCViewBLL.PropertyChanged += CYCViewBLL_PropertyChanged;
            // When the BLL reports a saved log file, Explorer opens with that file selected; any
            // failure to start Explorer is swallowed.
            CYCViewBLL.OnLogSave = file =>
            {
                try
                {
                    System.Diagnostics.Process.Start("explorer.exe", "/select," + file);
                }
                catch
                {
                }
            };
        }

        /// <summary>
        /// Leaves CYCViewBLL and StudyPointProvider null and attaches no BLL handlers.
        /// </summary>
        public CYC_View()
        {
            InitializeComponent();
        }

        private void CYCViewBLL_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {

                case nameof(CYCViewBLL.CycData):
                    // Captions are set on the DataTable itself before either grid binds it, so
                    // both modes show the same headers.
                    ColumnString.SetTableCaption(CYCViewBLL.CycData);
                    if (Config.OpenTMOSDataByCompatMode)
                    {
                        cycTable.ItemSource = CYCViewBLL.CycData;
                    }
                    else
                    {
                        SetDevGridViewColumnVs();
                        // Grouping by CYC is applied only when the table has rows.
                        if (CYCViewBLL.CycData.Rows.Count > 0)
                        {
                            cycGridView.GroupByColumn("CYC");
                        }
                    }
                    break;

                case nameof(CYCViewBLL.SelectedCalMethod):
                    if (setTaskExtraArgs.Count == 0)
                    {
                        setTaskExtraArgs.AddRange(PlugInTool.GetInstances<ISetTaskExtraArgs>(Config.PlugInDllDir, Config.CoreDllPatterns));
                    }
                    // The button shows only when a method is selected and some plug-in's
                    // AjustorClassName equals that method's AdjustorClassName exactly.
                    if (CYCViewBLL.SelectedCalMethod != null && setTaskExtraArgs.FirstOrDefault(t => t.AjustorClassName == CYCViewBLL.SelectedCalMethod.AdjustorClassName) != null)
                    {
                        btn_SetAdjustorArgs.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        btn_SetAdjustorArgs.Visibility = Visibility.Collapsed;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes raw per-period averages to the console as comma-separated lines: it loads every
        /// Ch record of the current task and all study points, groups the records by CYC in
        /// ascending order and averages each group per station with CycStatistics. Only period 1
        /// rows append the study point's N, E and Z, matching the seven-column header; later
        /// periods print four columns.
        /// </summary>
        private void showOrglData()
        {
            var chBLL = new ChBLL(CYCViewBLL.SelectProj.DBName);
            var id = CYCViewBLL.Task.ID;
            chBLL.List(t=> t.TaskId == id, out var chs);

            new StudyPointBLL(this.CYCViewBLL.SelectProj.DBName).ListAll(out var sps);

            Console.WriteLine(string.Join(",", new []
            {
                FormatHelper.GetWord("PointName"),
                FormatHelper.GetWord("HorizontalAngleObserveValue"),
                FormatHelper.GetWord("Zenith_angle_observation_value_deg"),
                FormatHelper.GetWord("SlopeDistanceObserveValue"),
                FormatHelper.GetWord("BaseN"),
                FormatHelper.GetWord("BaseE"),
                FormatHelper.GetWord("BaseZ"), }));
            foreach (var v in chs.GroupBy(t=>t.CYC).OrderBy(t=>t.Key))
            {
                var re = TMOS_BLL.Model.MathMethod.CycStatistics.GetAvgCYCbyStGroup(v, null);

                Console.WriteLine(FormatHelper.GetWord("ThePeriodFormat",v.Key));
                foreach (var t in re)
                {
                    if(v.Key == 1)
                    {
                        var sp = sps.FirstOrDefault(it => it.POINT_NAME == t.POINT_NAME);
                        Console.WriteLine(string.Join(",", new Object[]
                        {
                            t.POINT_NAME,
                            t.dAvgHar,
                            t.dAvgVar,
                            t.dAvgSD,
                            sp.N,
                            sp.E,
                            sp.Z,
                        }));
                    }
                    else
                    {
                        Console.WriteLine(string.Join(",", new Object[]
                        {
                            t.POINT_NAME,
                            t.dAvgHar,
                            t.dAvgVar,
                            t.dAvgSD,
                        }));
                    }
                }
            }
        }

        private async void btn_Cal_Click(object sender, RoutedEventArgs e)
        {
            // The raw console dump runs only when a debugger is attached.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                showOrglData();
            }

            //选择观测期数
            var frm = new Frm_RecalSelectCyc(CYCViewBLL.TheMaxCYC, CYCViewBLL);
            // Continues only if the dialog was confirmed and at least one period was chosen.
            if (frm.ShowDialog() == true && frm.SelectedCycs.Count > 0)
            {
                var appendNotic = string.Empty;
                // Methods that rely on the previous period's adjusted data add an extra line to
                // the confirmation text.
                if (CYCViewBLL.SelectedCalMethod?.IsNeedLastCycAjustedData == true)
                {
                    appendNotic = "\r\n" + FormatHelper.GetWord("BtnCalPeroidsTips");
                }
                if (System.Windows.MessageBox.Show(FormatHelper.GetFormatString($"ReCalPeroidsTipsFormat", frm.SelectedCycs.Count, appendNotic), FormatHelper.GetWord("Tips"), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                {
                    return;
                }

                // Held in a field so displayProgress, which the BLL calls, can reach the window.
                frm_DisplayProgress = new Frm_DisplayProgress();
                frm_DisplayProgress.Title = FormatHelper.GetFormatString("ReCalPeroidsTipsFormat2", CYCViewBLL.SelectProj.ProjectName, CYCViewBLL.Task.TaskName, frm.SelectedCycs.Min(), frm.SelectedCycs.Max());
                frm_DisplayProgress.Show();
                frm_DisplayProgress.IsEnablePause = true;
                // Pausing only sets a flag on the BLL; the running recalculation is what reads it.
                frm_DisplayProgress.CallPause = () => { this.CYCViewBLL.IsCallingPause = true; };
                CYCViewBLL.OnProgressChanged += displayProgress;

                // Runs on the thread pool so the UI stays responsive; the chosen station IDs are
                // passed along with IsJustCalSpecificStations.
                var res = await System.Threading.Tasks.Task.Run(() => CYCViewBLL.ReCalTheCYC(frm.SelectedCycs, frm.IsJustCalSpecificStations,
                    frm.ChooseStations.Select(t => t.ID).ToArray()));
                // The view reloads only when the recalculation reports success.
                if (res.IsSuccess)
                {
                    await CYCViewBLL.Refresh();
                }

                // Clearing the field and unsubscribing turn any later progress events into no-ops;
                // the progress window itself is not closed here.
                frm_DisplayProgress = null;
                CYCViewBLL.OnProgressChanged -= displayProgress;
            }
        }

        MyUiLibrary.Frm_DisplayProgress frm_DisplayProgress;

        /// <summary>
        /// Forwards BLL progress to the progress window and does nothing when no recalculation
        /// window is set.
        /// </summary>
        private void displayProgress(ProgressDescription progressDescription)
        {
            if (frm_DisplayProgress is null)
            {

                return;
            }
            frm_DisplayProgress.DisplayProcess(progressDescription);
        }

        private async void cmb_CalMethod_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            //更新数据
            if (this.IsVisible)
            {
                // Reloads only while the control is visible.
                await CYCViewBLL.Refresh();
            }
        }

        private void btn_UpdateSp_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Updating study points is refused when the task's CoordinateSetSection is set.
            if (CYCViewBLL.Task.CoordinateSetSection)
            {

                MessageBox.Show(FormatHelper.GetWord("UpdateStudyPointWarning"));
                return;
            }

            List<System.Data.DataRow> dataRows;
            if (Config.OpenTMOSDataByCompatMode)
            {
                dataRows = cycTable.GetSelectedDataRows();
            }
            else
            {
                dataRows = cycGridView.GetSelectedDataRows();
            }

            bool res = true;
            // The index advances only after a successful update. Declining a period removes all of
            // its rows, so the same index then points at the next remaining row: with rows for
            // periods 3, 3, 5 and period 3 declined, both 3-rows go and i stays 0 on the period-5
            // row. Accepting asks again for every row of that period, and a failed update ends the
            // loop, leaving later rows untouched.
            for (int i = 0; i < dataRows.Count;)
            {
                var row = dataRows[i];
                int cyc = Convert.ToInt32(row[nameof(Cyc.CYC)]);
                if (CYCViewBLL.IsLaterHaveUpdateRecord(cyc))
                {
                    if (MessageBox.Show(FormatHelper.GetFormatString("UpdateControlPointWarningFormat", cyc), FormatHelper.GetWord("Tips"),
                        MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                    {
                        dataRows.RemoveAll(t => Convert.ToInt32(t[nameof(Cyc.CYC)]) == cyc);
                        continue;
                    }
                }

                res = CYCViewBLL.UpdateStudyPoint(row);
                if (res) i++;
                else break;
            }

            // The finish message and the update-record dialog appear whether or not every update
            // succeeded.
            MessageBox.Show(FormatHelper.GetWord("UpdateFinish"));
            var frm = new Frm_SpUpdateRecord(CYCViewBLL.SelectProj, CYCViewBLL.Task);
            frm.ShowDialog();
        }

        private void ckb_displaySpdNEZ_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            SetDevGridViewColumnVs();
        }

        /// <summary>
        /// 以数组IEnumbrable的方式设置显示在表格下面的列值
        /// </summary>
        void SetDevGridViewColumnVs()
        {
            // Rebinds CycData to the grid grouped by CYC using the BLL's display column list, then
            // applies the two checkbox states to the Ac_dN/E/Z and SpdN/E/Z columns; compat mode
            // and a null table are skipped.
            if (Config.OpenTMOSDataByCompatMode) return;
            if (CYCViewBLL.CycData is null) return;

            cycGridView.DisplayDt(CYCViewBLL.CycData, "CYC",
                TMOS_BLL.DataBrowseBLL.CYCViewBLL.CycTableDisplayColumns);
            // Dispatcher.Invoke runs the column updates synchronously on the UI thread, where the
            // checkbox states can be read.
            this.Dispatcher.Invoke(() => {
                var visible = ckb_displayAcdNEZ.IsChecked.GetValueOrDefault();
                cycGridView.SetColumnVisibilty(nameof(Cyc.Ac_dN), visible);
                cycGridView.SetColumnVisibilty(nameof(Cyc.Ac_dE), visible);
                cycGridView.SetColumnVisibilty(nameof(Cyc.Ac_dZ), visible);

                visible = ckb_displaySpdNEZ.IsChecked.GetValueOrDefault();
                cycGridView.SetColumnVisibilty(nameof(Cyc.SpdN), visible);
                cycGridView.SetColumnVisibilty(nameof(Cyc.SpdE), visible);
                cycGridView.SetColumnVisibilty(nameof(Cyc.SpdZ), visible);
            });
        }

        private void btn_Tools_Click(object sender, RoutedEventArgs e)
        {
            // Opened without blocking, so it shares the live CYCViewBLL with this view.
            new Frm_CycViewTools(CYCViewBLL, StudyPointProvider).Show();
        }

        private void btn_SetAdjustorArgs_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Frm_SetCalculatorArgs.ShowDialog(CYCViewBLL);
        }
    }
}
