/*
 * Window that drives control point recalculation through a CalControlPointBLL built from a project
 * and task. The BLL reports log text, broadcast messages and progress through three events, and
 * each handler marshals onto the UI thread to update txt_log, tb, lab_ProcessTips and Process.
 * Recalculation asks for cycles in Frm_SelectCyc, runs ReCalTheCYC on a worker thread, then
 * refreshes the BLL over the span of chosen cycles. Selected rows of dg can be sent to the BLL as
 * study point updates, and the update record window can be opened, with a refresh afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using TMOS_DAL.MODEL;
using TMOS_BLL.DataBrowseBLL.CheckControlPoint;
using MyUiLibrary.WPF;
using AlveTix.OtherModel;
using MyUiLibrary;
using QuariLor;

namespace TMOS_DATA.Frm.CheckCp
{
    /// <summary>
    /// Frm_CpCalculate.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_CpCalculate: System.Windows.Window
    {
        public CalControlPointBLL BLL { get; set; }
        public Frm_CpCalculate()
        {
            InitializeComponent();
        }

        public Frm_CpCalculate(TMOSProject pj, TMOSTask task)
        {
            BLL = new CalControlPointBLL(pj, task);
            InitializeComponent();
            this.SetRenderMode();
            BLL.MsgBroadCastEvent += BLL_MsgBroadCastEvent;
            BLL.DisProcess += BLL_DisProcess;
            BLL.AdjustLogMsgEvent += BLL_AdjustLogMsgEvent;
        }

       
        private void BLL_AdjustLogMsgEvent(string obj)
        {
            txt_log.Dispatcher.Invoke(() =>
            {
                // Log text is appended without a newline; once the box holds 1000 or more lines it
                // is cleared first, which keeps its size bounded.
                if (txt_log.LineCount >= 1000)
                {
                    txt_log.Clear();
                }
                txt_log.AppendText(obj);
            });
        }

        private void BLL_DisProcess(int max, int value,string DoingWhat)
        {
            this.Dispatcher.Invoke(() =>
            {
                lab_ProcessTips.Text = DoingWhat;
                var progress = 1.0;
                // Same value/max rule as the other progress handlers, but Process is collapsed
                // rather than hidden, so it gives up its layout space.
                if (max != 0)
                  progress = value * 1.0 / max;
                if (progress > 0 && progress < 1)
                {
                    Process.Value = progress;
                    Process.Visibility = System.Windows.Visibility.Visible;
                }
                else
                    Process.Visibility =System.Windows.Visibility.Collapsed;
            });
        }

        private void BLL_MsgBroadCastEvent(string arg1, object arg2)
        {
            this.Dispatcher.Invoke(() =>
            {
                tb.SelectedIndex = 1;
                
                // Broadcast messages get a trailing newline, unlike AdjustLogMsgEvent text.
                txt_log.AppendText(arg1 + Environment.NewLine);
            });
        }

        private void btn_Cal_Click(object sender, RoutedEventArgs e)
        {
            var frm = new Frm_SelectCyc(BLL.TheMaxCYC);
            // ShowDialog returns null or false when the dialog is not confirmed; both end the
            // click without recalculating.
            if (!frm.ShowDialog().GetValueOrDefault())
                return;
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork+=(ss, ee) =>
            {
                BLL.ReCalTheCYC(frm.SelectedCycs);
            };
            backgroundWorker.RunWorkerCompleted += (ss, ee) =>
            {
                // Runs after ReCalTheCYC finishes. The refresh spans the smallest to largest
                // selected cycle, so {3, 7, 5} refreshes 3 through 7. An empty selection skips it,
                // since Min and Max throw on an empty list.
                if (frm.SelectedCycs.Count > 0)
                    BLL.Refresh(frm.SelectedCycs.Min(), frm.SelectedCycs.Max());
            };
            backgroundWorker.RunWorkerAsync();
        }

        private void TS_Loaded(object sender, RoutedEventArgs e)
        {
            BLL.Refresh();
        }

        private void btn_clearlog_Click(object sender, RoutedEventArgs e)
        {
            txt_log.Clear();
        }

        private void btn_UpdateSelectCp_Click(object sender, RoutedEventArgs e)
        {
            bool updated = true;
            List<CpCyc> cps = new List<CpCyc>(dg.SelectedItems.Count);
            foreach (var item in dg.SelectedItems)
            {
                cps.Add(item as CpCyc);
            }
            // i advances only after a successful update. Declining a warning removes every entry
            // with that CYC and stays at the same i, so [A cyc 2, B cyc 2, C cyc 5] declined at A
            // leaves [C], which is handled next. A failed UpdateStudyPoint stops the loop.
            for (int i = 0; i < cps.Count;)
            {
                CpCyc cpcyc = cps[i];
                // The warning is asked only when IsLaterHaveUpdateRecord is true; otherwise the
                // update goes ahead directly.
                if (BLL.IsLaterHaveUpdateRecord(cpcyc))
                    if (System.Windows.MessageBox.Show(FormatHelper.GetFormatString("UpdateControlPointWarningFormat", cpcyc.CYC), FormatHelper.GetWord("Tips"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                    {
                        cps.RemoveAll(t => t.CYC == cpcyc.CYC);
                        continue;
                    }
                updated = BLL.UpdateStudyPoint(cpcyc);
                if (updated)
                    i++;
                else break;
            }
            // updated starts true, so the finish message also appears when nothing was selected or
            // every warning was declined, but not after a failed update.
            if (updated)
                msgbox.MessageShow(FormatHelper.GetWord("UpdateFinish"));//"更新完成"
        }

        private void btn_UpdateRecord_Click(object sender, RoutedEventArgs e)
        {
            new Frm_SpUpdateRecord(BLL.SelectProj, BLL.Task).ShowDialog();
            // Refresh runs only after the modal record window has closed.
            BLL.Refresh();
        }
    }
}
