/*
 * Displays cycle results held by a CYCVBLL object and drives recalculation, control-point marking
 * and a log pane. The constructor that takes a CYCVBLL picks one of two grids from
 * Config.OpenTMOSDataByCompatMode: a CycVerTable in compat mode, otherwise a hosted DevGridView.
 * It then subscribes to the business object's events. The parameterless constructor does neither,
 * leaving CYCVBLL unset. Property changes on CYCVBLL flow through CYCVBLL_PropertyChanged into
 * DisplayCycTable or the alarm grid. Log messages and recalculation progress reach txt_Re and a
 * progress window through ShowMsg and displayProgress.
 */
using QuariLor;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL;
using TMOS_DATA.Ctrl;
using TMOS_DATA.Frm.TaskCalSet;
using TMOS_DATA.Page.CycView;
using TMOS_DATA.Page.CycVerView;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using ClmString = TMOS_DAL.MODEL.Cyc;
using TMOS_BLL.Model;

namespace TMOS_DATA.Page.CycVerView
{
    /// <summary>
    /// CycVer_View.xaml 的交互逻辑
    /// </summary>
    public partial class CycVer_View : UserControl
    {

        /// <summary>
        /// Only one of these two is created per instance, and the other stays null. That is why
        /// several methods return early when Config.OpenTMOSDataByCompatMode is set.
        /// </summary>
        DevGridView cycGridView;
        CycVerTable cycVerTable;
        
        public List<string> CalMethods
        {
            get
            {
                return ColumnString.CalMethods;
            }
        }
        /// <summary>
        /// 计算状态更新事件，分别为代表当前进度（已计算、仍无法计算的）、总数和描述
        /// </summary>
        public Action<int, int, string> ProcessChangeEvent { get; set; }

        /// <summary>
        /// Plug-in instances are loaded the first time SelectedCalMethod changes; the capacity of
        /// 10 is only an initial size.
        /// </summary>
        private List<ISetTaskExtraArgs> setTaskExtraArgs { get; set; } = new List<ISetTaskExtraArgs>(10);

        public CycVer_View()
        {
            InitializeComponent();

        }
        
        public CycVer_View(CYCVBLL _cYCVBLL)
        {
            CYCVBLL = _cYCVBLL;
            InitializeComponent();
            // In compat mode the Cyc_View host declared in XAML is removed from gd_CycVerTable and
            // replaced by a CycVerTable. Otherwise a non-top-level DevGridView becomes Cyc_View's
            // child.
            if (Config.OpenTMOSDataByCompatMode)
            {
                gd_CycVerTable.Children.Remove(Cyc_View);
                gd_CycVerTable.Children.Add(cycVerTable = new CycVerTable());
            }
            else
            {
                cycGridView = new Ctrl.DevGridView { TopLevel = false };
                // Rows where any one of these four boolean columns is true are highlighted red;
                // each registration is a separate condition.
                cycGridView.RegistHeightLightRowColditions(new Ctrl.HighLightCondition(System.Drawing.Color.Red).SetCondition("IsControlPoint", true));
                cycGridView.RegistHeightLightRowColditions(new Ctrl.HighLightCondition(System.Drawing.Color.Red).SetCondition("IsVerControlPoint", true));
                cycGridView.RegistHeightLightRowColditions(new Ctrl.HighLightCondition(System.Drawing.Color.Red).SetCondition("IsThQsControlPoint", true));
                cycGridView.RegistHeightLightRowColditions(new Ctrl.HighLightCondition(System.Drawing.Color.Red).SetCondition("IsAcQsControlPoint", true));
                Cyc_View.Child = cycGridView;
            }

            // These handlers are not unsubscribed in this class, so CYCVBLL keeps a reference to
            // this view.
            CYCVBLL.PropertyChanged += CYCVBLL_PropertyChanged;
            CYCVBLL.AdjustLogMsgEvent += ShowMsg;
            // Errors go through ActiveShowMsg, like broadcast messages, so they bring tab 1
            // forward; plain log messages only append.
            CYCVBLL.OnAdjustErrorHappen += (string msg, object e) =>
            {
                ActiveShowMsg(msg, e);
            };
            CYCVBLL.MsgBroadCastEvent += ActiveShowMsg;
            Loaded += CycVer_View_Loaded;
        }

        private void CycVer_View_Loaded(object sender, RoutedEventArgs e)
        {
            ckb_displayVer.IsChecked = true;
        }

        private void CYCVBLL_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            
            // Each case reacts to one CYCVBLL property name; names not listed are ignored.
            switch (e.PropertyName)
            {
                //update displaydt
                case nameof(CYCVBLL.FiltData):
                    DisplayCycTable(CYCVBLL.FiltData);
                    break;
                case nameof(CYCVBLL.CycData):
                    DisplayCycTable(CYCVBLL.CycData);
                    break;
                case nameof(CYCVBLL.OverFlowPoints):
                    this.Dispatcher.Invoke(() =>
                    {
                        dg_alarmValue.ItemsSource = null;
                        // A null OverFlowPoints leaves the alarm grid empty through the
                        // null-conditional.
                        dg_alarmValue.ItemsSource = CYCVBLL.OverFlowPoints?.AsDataView();
                    });
                    break;
                case nameof(CYCVBLL.SelectedCalMethod):
                    // The plug-in list is filled only while it is empty. If the scan finds no
                    // ISetTaskExtraArgs, the list stays empty and the scan repeats on the next
                    // change.
                    if (setTaskExtraArgs.Count == 0)
                    {
                        setTaskExtraArgs.AddRange(
                            AlveTix.OtherModel.PlugInTool.GetInstances<TMOS_DATA.Frm.TaskCalSet.ISetTaskExtraArgs>(
                                TMOS_BLL.Config.PlugInDllDir, TMOS_BLL.Config.CoreDllPatterns));
                    }
                    // The arguments button appears only when some plug-in's AjustorClassName
                    // equals the selected method's AdjustorClassName; a null method hides it.
                    if (CYCVBLL.SelectedCalMethod != null && setTaskExtraArgs.FirstOrDefault(t => t.AjustorClassName == CYCVBLL.SelectedCalMethod.AdjustorClassName) != null)
                    {
                        btn_SetAdjustorArgs.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        btn_SetAdjustorArgs.Visibility = Visibility.Collapsed;
                    }
                    break;
            }




        }


        /// <summary>
        /// 显示计算结果表格
        /// </summary>
        /// <param name="dt"></param>
        private void DisplayCycTable(DataTable dt)
        {
            // Captions are set before either grid receives the table. In the DevGridView path, the
            // checkbox-driven visibility and number formats are reapplied after each display.
            ColumnString.SetTableCaption(dt);

            if (Config.OpenTMOSDataByCompatMode)
            {
                cycVerTable.ItemSource = dt;
            }
            else
            {
                cycGridView.DisplayDt(dt, "CYC", CYCVBLL.CycVerTableColumns);
                SetDevGridViewColumnVs();

                // Grouping by CYC is skipped for an empty table.
                if (dt.Rows.Count > 0)
                {
                    cycGridView.GroupByColumn("CYC");
                }
            }


        }






        public CYCVBLL CYCVBLL { get; set; }

        private async void cmb_CalMethod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Refresh runs only while the page is visible, so selection changes made while it is
            // hidden don't trigger a reload.
            if (this.IsVisible)
                await CYCVBLL.Refresh();
        }

        private void btn_StudentT_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens without a task and project. Without OverFlowPoints a tip is shown
            // instead of opening the test window.
            if (CYCVBLL.Task == null || CYCVBLL.SelectProj == null)
                return;
            if (CYCVBLL.OverFlowPoints == null)
            {
                MessageBox.Show(FormatHelper.GetWord("BtnStudentTTips"));
                return;
            }

            new Frm_OrglDataTest(CYCVBLL).Show();
        }

        private void SetDevGridViewColumnVs()
        {
            // cycGridView is null in compat mode, and nothing is applied until CycData is set.
            if (Config.OpenTMOSDataByCompatMode)
                return;
            if (CYCVBLL.CycData == null) return;
            this.Dispatcher.Invoke(() =>
            {
                // Each checkbox drives one group: the six This_/Ac_ average columns, the six speed
                // columns, the six This_/Ac_ dN, dE, dZ columns, and N, E, Z. A null IsChecked
                // counts as false.
                bool value = ckb_displayObvData.IsChecked.GetValueOrDefault();
                cycGridView.SetColumnVisibilty(nameof(ClmString.This_dAvgHar), value);
                cycGridView.SetColumnVisibilty(nameof(ClmString.This_dAvgVar), value);
                cycGridView.SetColumnVisibilty(nameof(ClmString.This_dAvgSd), value);
                cycGridView.SetColumnVisibilty(nameof(ClmString.Ac_dAvgHar), value);
                cycGridView.SetColumnVisibilty(nameof(ClmString.Ac_dAvgVar), value);
                cycGridView.SetColumnVisibilty(nameof(ClmString.Ac_dAvgSd), value);

                // Only the six averages (3 decimals) and N, E, Z (5 decimals) get a number format
                // here; the speed and dN/dE/dZ columns keep the grid's own format.
                int digitsNum = 3;
                cycGridView.SetNumericalColumnFormat(clmname: nameof(ClmString.This_dAvgHar), digitsNum);
                cycGridView.SetNumericalColumnFormat(clmname: nameof(ClmString.This_dAvgVar), digitsNum);
                cycGridView.SetNumericalColumnFormat(clmname: nameof(ClmString.This_dAvgSd), digitsNum);
                cycGridView.SetNumericalColumnFormat(clmname: nameof(ClmString.Ac_dAvgHar), digitsNum);
                cycGridView.SetNumericalColumnFormat(clmname: nameof(ClmString.Ac_dAvgVar), digitsNum);
                cycGridView.SetNumericalColumnFormat(clmname: nameof(ClmString.Ac_dAvgSd), digitsNum);



                value = ckb_displaySpd.IsChecked.GetValueOrDefault();
                cycGridView.SetColumnVisibilty(nameof(ClmString.This_dNspd), value);
                cycGridView.SetColumnVisibilty(nameof(ClmString.This_dEspd), value);
                cycGridView.SetColumnVisibilty(nameof(ClmString.This_dZspd), value);
                cycGridView.SetColumnVisibilty(nameof(ClmString.Ac_dNspd), value);
                cycGridView.SetColumnVisibilty(nameof(ClmString.Ac_dEspd), value);
                cycGridView.SetColumnVisibilty(nameof(ClmString.Ac_dZspd), value);

                value = ckb_displayVer.IsChecked.GetValueOrDefault();
                cycGridView.SetColumnVisibilty(nameof(ClmString.This_dN), value);
                cycGridView.SetColumnVisibilty(nameof(ClmString.This_dE), value);
                cycGridView.SetColumnVisibilty(nameof(ClmString.This_dZ), value);
                cycGridView.SetColumnVisibilty(nameof(ClmString.Ac_dN), value);
                cycGridView.SetColumnVisibilty(nameof(ClmString.Ac_dE), value);
                cycGridView.SetColumnVisibilty(nameof(ClmString.Ac_dZ), value);

                value = ckb_displayNEZ.IsChecked.GetValueOrDefault();
                cycGridView.SetColumnVisibilty(nameof(ClmString.N), value);
                cycGridView.SetColumnVisibilty(nameof(ClmString.E), value);
                cycGridView.SetColumnVisibilty(nameof(ClmString.Z), value);

                cycGridView.SetNumericalColumnFormat(clmname: nameof(ClmString.N), digitsNum: 5);
                cycGridView.SetNumericalColumnFormat(clmname: nameof(ClmString.E), digitsNum: 5);
                cycGridView.SetNumericalColumnFormat(clmname: nameof(ClmString.Z), digitsNum: 5);

            });
            


        }
        private void ckb_displayObvData_Checked(object sender, RoutedEventArgs e)
        {
            if (Config.OpenTMOSDataByCompatMode)
                return;

            // Columns are put back into the CycVerTableColumns order before visibility is
            // reapplied, so toggling the checkbox also restores that order.
            this.Dispatcher.Invoke(() => cycGridView.SetColumnOrdinal(CYCVBLL.CycVerTableColumns));

            SetDevGridViewColumnVs();
        }

        /// <summary>
        /// 重新计算周期
        /// </summary>
        private async void btn_Cal_Click(object sender, RoutedEventArgs e)
        {
            // The flow is: choose cycles in a dialog, confirm a message showing the count, then
            // run ReCalTheCYC on a worker thread while a progress window is open. Cancelling the
            // dialog or choosing no cycle stops before any work.
            if (CYCVBLL.SelectProj == null || CYCVBLL.Task == null)
                return;

            var frm = new Frm_RecalSelectCyc(CYCVBLL.TheMaxCYC, CYCVBLL);
            if (!frm.ShowDialog().GetValueOrDefault() || frm.SelectedCycs.Count == 0)
            {
                return;
            }
            string appendNotic = string.Empty;
            // If the selected method needs the previous cycle's adjusted data, an extra tip line
            // is appended to the confirmation text.
            if (CYCVBLL.SelectedCalMethod?.IsNeedLastCycAjustedData == true)
            {
                appendNotic = "\r\n" + FormatHelper.GetWord("BtnCalPeroidsTips") + " ";
            }
            if (MessageBox.Show(FormatHelper.GetFormatString("ReCalPeroidsTipsFormat", frm.SelectedCycs.Count, appendNotic), FormatHelper.GetWord("Tips"), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }

            // The title shows the project, the task and the lowest and highest chosen cycle; for
            // example, cycles {3, 7, 5} give 3 and 7.
            frm_DisplayProgress = new MyUiLibrary.Frm_DisplayProgress
            {
                Title = FormatHelper.GetFormatString("ReCalPeroidsTipsFormat2",
                        CYCVBLL.SelectProj.ProjectName,
                        CYCVBLL.Task.TaskName,
                        frm.SelectedCycs.Min(),
                        frm.SelectedCycs.Max())
            };

            frm_DisplayProgress.IsEnablePause = true;
            // Pause only sets CYCVBLL.IsCallingPause; the window itself does not stop the task.
            frm_DisplayProgress.CallPause = () => CYCVBLL.IsCallingPause = true;
            frm_DisplayProgress.Show();
            txt_Re.Clear();
            // The subscription is made before the task starts so that early progress reaches the
            // window. Afterwards the field is cleared before unsubscribing, so any late event is
            // dropped by displayProgress's null check.
            CYCVBLL.OnProgressChanged += displayProgress;

            var res =
                await Task.Run(() => CYCVBLL.ReCalTheCYC(frm.SelectedCycs, frm.IsJustCalSpecificStations, frm.ChooseStations.Select(t => t.ID).ToArray()));

            // The page reloads only when the recalculation reports success.
            if (res.IsSuccess)
            {
                await CYCVBLL.Refresh();
            }

            frm_DisplayProgress = null;
            CYCVBLL.OnProgressChanged -= displayProgress;
        }
        MyUiLibrary.Frm_DisplayProgress frm_DisplayProgress;
        private void displayProgress(ProgressDescription progressDescription)
        {
            // The field is null outside a recalculation, so progress raised at other times is
            // ignored.
            if (frm_DisplayProgress == null)
                return;
            frm_DisplayProgress.DisplayProcess(progressDescription);
        }

        /// <summary>
        /// Uses cycGridView, so in compatibility mode, where it is null, this does nothing.
        /// </summary>
        private void btn_SetAsControlPoint_Click(object sender, RoutedEventArgs e)
        {
            if (Config.OpenTMOSDataByCompatMode)
                return;
            if (CYCVBLL.SelectProj == null || CYCVBLL.Task == null)
                return;
            var selectedRows = cycGridView.GetSelectedDataRows();
            //选择的控制点名称
            var res = CYCVBLL.UpdateIsControlPoint(selectedRows, true);
            // On success, the names returned by UpdateIsControlPoint are listed only if there are
            // any. On failure, a message appears only when the error text is non-empty, so empty
            // errors pass silently.
            if (res.IsSuccess)
            {
                if (res.Content.Count > 0)
                {
                    MessageBox.Show(FormatHelper.GetFormatString("UpdatePointsAsControlPointFormat", string.Join(",", res.Content)));
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(res.ErrorMessage))
                {
                    MessageBox.Show(res.ErrorMessage);
                }

            }
        }

        private void btn_SetAsStudyPoint_Click(object sender, RoutedEventArgs e)
        {
            if (Config.OpenTMOSDataByCompatMode)
                return;
            if (CYCVBLL.SelectProj == null || CYCVBLL.Task == null)
                return;
            var selectedRows = cycGridView.GetSelectedDataRows();
            //选择的控制点名称
            var res = CYCVBLL.UpdateIsControlPoint(selectedRows, false);
            if (res.IsSuccess)
            {
                if (res.Content.Count > 0)
                {
                    MessageBox.Show(FormatHelper.GetFormatString("UpdatePointsAsStudyPointFormat", string.Join(",", res.Content)));
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(res.ErrorMessage))
                {
                    MessageBox.Show(res.ErrorMessage);
                }

            }
        }

        private void btn_Tools_Click(object sender, RoutedEventArgs e)
        {

            new Frm_CycVerViewTools(CYCVBLL)
            {
                // The null-conditionals let the tools dialog run in compat mode, where it gets an
                // empty row list and grouping does nothing.
                GetSelectedRowsHandler = () => cycGridView?.GetSelectedDataRows() ?? new List<DataRow>(),
                DataViewGroupByColumnHandler = (clm) => cycGridView?.GroupByColumn(clm),
            }.ShowDialog();
        }

        private void btn_SetAdjustorArgs_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TMOS_DATA.Page.CycView.Frm_SetCalculatorArgs.ShowDialog(CYCVBLL);
        }

        #region 日志输出
        /// <summary>
        /// This is the log line limit. Once it is exceeded, the next message clears the whole box
        /// before it is appended, rather than trimming old lines.
        /// </summary>
        public int LogLineCount { get; set; } = 100000;
        private void ActiveShowMsg(string Msg, object Sender)
        {
            txt_Re.Dispatcher.Invoke(() =>
            {
                // Brings tab index 1 to the front before appending; ShowMsg alone appends without
                // switching.
                tab_main.SelectedIndex = 1;
            });
            ShowMsg(Msg, Sender);
        }

        private void ShowMsg(string Msg, object Sender = null)
        {
            txt_Re.Dispatcher.Invoke(() =>
            {
                if (txt_Re.LineCount > LogLineCount)
                {
                    txt_Re.Clear();
                }
                txt_Re.AppendText(Msg);
                txt_Re.ScrollToEnd();
            });

        }
        private void btn_clearLog_Click(object sender, RoutedEventArgs e)
        {
            txt_Re.Clear();
        }
        private void btn_SaveLogToTxt_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.SaveFileDialog();

            // Writes the whole log text to the chosen file; cancelling the dialog writes nothing.
            dialog.Filter = "txt|*.txt";

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                System.IO.File.WriteAllText(dialog.FileName, txt_Re.Text);
            }
        }


        #endregion
    }
}
