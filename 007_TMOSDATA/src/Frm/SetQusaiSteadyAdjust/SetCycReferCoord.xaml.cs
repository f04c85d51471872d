/*
 * Window for setting the reference coordinates of cycles in a quasi-steady adjustment; each button
 * forwards to a SetQuasiSteadyAdjustBaseBLL built for the given project and task. The BLL reports
 * back through three events. Broadcast messages go to a timed message box, log text is appended to
 * txt_Log, and progress updates drive a progress-bar row. The log and progress handlers go through
 * Dispatcher.Invoke, so the BLL can raise them off the UI thread. BLL.Initial runs once the window
 * has loaded, and the add-reference button opens Frm_AddReferCoordSet over the same BLL instance.
 */
using AlveTix.OtherModel;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using MyUiLibrary.WPF;

namespace TMOS_DATA.Frm.SetQusaiSteadyAdjust
{
    /// <summary>
    /// SetCycReferCoord.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SetCycReferCoord : Window
    {
        public SetQuasiSteadyAdjustBaseBLL BLL { get; set; }
        public Frm_SetCycReferCoord(TMOSProject proj,TMOSTask task)
        {
            BLL = new SetQuasiSteadyAdjustBaseBLL(proj, task);
            InitializeComponent();
            this.SetRenderMode();
            // Handlers are attached only in this constructor, so only windows built with a project
            // and task receive BLL messages.
            BLL.MsgBroadCastEvent += BLL_MsgBroadCastEvent;
            BLL.AdjustLogMsgEvent += BLL_AdjustLogMsgEvent;
            BLL.DisProcess += BLL_DisProcess;
        }

        private void BLL_DisProcess(int max, int value, string DoingWhat)
        {
            this.Dispatcher.Invoke(()=> {
                lab_ProcessTips.Text = DoingWhat;
                double progress = 1;
                // With max 0 the progress stays 1, and the bar is hidden. For example, max 200 and
                // value 50 give 0.25, which shows the row. Value 200 gives exactly 1, which
                // collapses the row to zero height.
                if (max != 0) { progress = (value * 1.0) / max; }
                if (progress > 0 && progress < 1)
                {
                    Row_Process.Height =new GridLength(1,GridUnitType.Auto);
                    Process.Value = progress;
                    Process.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    Row_Process.Height = new GridLength(0);
                    Process.Visibility = System.Windows.Visibility.Hidden;
                }
            });
        }

        private void BLL_AdjustLogMsgEvent(string Msg, object Sender = null)
        {
            txt_Log.Dispatcher.Invoke(new Action(()=> {
                txt_Log.AppendText(Msg);
                txt_Log.ScrollToEnd();
            }));
        }

        private void BLL_MsgBroadCastEvent(string Msg, object Sender = null)
        {
            // The second argument is passed to msgbox.MessageShow along with the text.
            msgbox.MessageShow(Msg, 10);
        }

        /// <summary>
        /// Leaves BLL null and attaches no handlers, so every button here needs the other
        /// constructor.
        /// </summary>
        public Frm_SetCycReferCoord()
        {
            InitializeComponent();
        }

        private void btn_Search_Click(object sender, RoutedEventArgs e)
        {
            BLL.SearchRange();
        }

        /// <summary>
        /// Flipped on every click, so the first Select All passes true, the next false, and so on.
        /// </summary>
        private bool choose = false;
        private void btn_selectAll_Click(object sender, RoutedEventArgs e)
        {
            BLL.SelectAll(choose=!choose);
        }

        private void TS_Loaded(object sender, RoutedEventArgs e)
        {
            BLL.Initial();
        }
        /// <summary>
        /// 确认设置参考坐标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_SetCycs_Click(object sender, RoutedEventArgs e)
        {
            BLL.SetCycRefCoord();
        }

        /// <summary>
        /// 增加一组参考坐标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btn_newReferCoord_Click(object sender, RoutedEventArgs e)
        {
            // The dialog registers itself as this BLL's reference-coordinate provider. Only an OK
            // result goes on to the asynchronous add.
            Frm_AddReferCoordSet frm = new Frm_AddReferCoordSet(BLL);
            if (frm.ShowDialog().GetValueOrDefault())
            {
                CommonExecuteResult res= await BLL.AddNewReferCoordAsync();
                // Switches to the third tab whether or not the add succeeded. A failure's error
                // text is then shown in a message box.
                tab_main.SelectedIndex = 2; if (!res.IsSuccess)
                {
                    MessageBox.Show(res.ErrorMessage);
                }
            }
        }
        /// <summary>
        /// 删除一组参考坐标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_deleteReferCoord_Click(object sender, RoutedEventArgs e)
        {
            // Returns at once when the BLL has no reference name selected. Otherwise the user must
            // answer Yes before DeleteReferCoords runs.
            if (BLL.SearchReferCoordName == null) { return; }
            if (MessageBox.Show(FormatHelper.GetFormatString("ConfirmDeleteReferenceFormat", BLL.SearchReferCoordName), FormatHelper.GetWord("Tips"), System.Windows.MessageBoxButton.YesNo) != System.Windows.MessageBoxResult.Yes)
            {
                return;
            }
            BLL.DeleteReferCoords();
        }
    }
}
