/*
 * Lets the user bind base periods to points, either for one period or for a range of periods,
 * through a CycBaseBLL built for the given project and task. Data loads asynchronously once the
 * window has loaded. The logic layer reports progress and messages through events, and the window
 * turns these into a progress bar and a timed message. A message box asks the user to confirm
 * before any range operation runs.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using TMOS_BLL;
using TMOS_DAL.MODEL;
using AlveTix.OtherModel;
using QuariLor;
using System.Linq.Expressions;

namespace TMOS_DATA.Frm.SetCycBase
{
    /// <summary>
    /// Frm_SetCycBase.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SetCycBase : Window
    {
        public CycBaseBLL BLL { get; set; }

        public Visibility IsDebug { get; set; }
        public Frm_SetCycBase(TMOSProject prj, TMOSTask task)
        {
            // IsDebug and BLL are set before InitializeComponent. The window does not raise change
            // notification, so XAML bindings only see the values that exist while the window is
            // being built.
            IsDebug = Debugger.IsAttached ? Visibility.Visible : Visibility.Collapsed;
            BLL = new CycBaseBLL(prj, task);
            InitializeComponent();

            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
            BLL.MsgBroadCastEvent += BLL_MsgBroadCastEvent;
            BLL.DisProcess += BLL_DisProcess;
            Loaded += Frm_SetCycBase_Loaded;
        }

        private async  void Frm_SetCycBase_Loaded(object sender, RoutedEventArgs e)
        {
            await BLL.RefreshAsync();
        }


        public Frm_SetCycBase()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marshals the update through the Dispatcher so the logic layer can raise the event from a
        /// background thread. The bar is shown only while the progress is strictly between 0 and 1.
        /// For example, max 10 and value 4 gives 0.4, so the bar is shown. Value 10 gives 1, so the
        /// bar is hidden. Max 0 leaves progress at 1, which also hides it and avoids dividing by
        /// zero.
        /// </summary>
        private void BLL_DisProcess(int max, int value, string DoingWhat)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                lab_ProcessTips.Text = DoingWhat;
                double progress = 1;
                if (max != 0)
                {
                    progress = value * 1.0 / max;
                }
                if (progress > 0 && progress < 1)
                {
                    Row_Process.Height = new GridLength(1, GridUnitType.Auto);
                    Process.Value = progress;
                    Process.Visibility = Visibility.Visible;
                }
                else
                {
                    Row_Process.Height = new GridLength(0);
                    Process.Visibility = Visibility.Collapsed;
                }
            }));
        }

        private void BLL_MsgBroadCastEvent(string Msg, object Sender = null)
        {
            // Shows the message for a duration of 10.
            msgbox.MessageShow(Msg, 10);
        }

        /// <summary>
        /// Toggle kept by the form itself: the first click selects all rows, the next clears them,
        /// whatever the user ticked by hand in between.
        /// </summary>
        bool selectAll = false;
        private void btn_selectAll_Click(object sender, RoutedEventArgs e)
        {
            selectAll = !selectAll;
            BLL.SelectedBindListsAll(selectAll);
        }

        private async void btn_Set_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate check box goes to the range
            // branch.
            if(Ckb_SetSingleCyc.IsChecked == true)
            { 
                await BLL.SetBinding();
            }
            else
            {
                // The prompt shows the SelectMinCyc to SelectMaxCyc range. Any answer other than
                // Yes cancels.
                MessageBoxResult res =MessageBox.Show(FormatHelper.GetFormatString("ConfirmBasePeroidRangeFormat", BLL.SelectMinCyc, BLL.SelectMaxCyc), FormatHelper.GetWord("Tips"), MessageBoxButton.YesNo);
                if (res != MessageBoxResult.Yes) return;

                await BLL.SetRangeBinding();
            }
        }

        private async void btn_SetByDefault_Click(object sender, RoutedEventArgs e)
        {
            if (Ckb_SetSingleCyc.IsChecked == true)
            {
                await BLL.SetSelectedCycBindingByDefaultBingding();
            }
            else
            {
                MessageBoxResult res = MessageBox.Show(FormatHelper.GetFormatString("ConfirmBasePeroidRangeFormat", BLL.SelectMinCyc, BLL.SelectMaxCyc), FormatHelper.GetWord("Tips"), MessageBoxButton.YesNo);
                if (res != MessageBoxResult.Yes) return;

                await BLL.SetRangeCycBindingByDefaultBingding();
            }
        }


        private async void btn_baseCycRecords_Click(object sender, RoutedEventArgs e)
        {
            // The records are read on a worker thread so the UI stays responsive, and the modal
            // list opens once they arrive.
            var res = await Task.Run(() =>
            {
                return BLL.GetCycBaseChangedRecords();                
            });
            Frm_CycBaseChangedRecord frm =new Frm_CycBaseChangedRecord(res);
            frm.ShowDialog();
        }

        private void clm_pointName_MouseDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        /// <summary>
        /// Re-lists the bindings for the newly selected period each time the number changes.
        /// </summary>
        private async void num_SelectCyc_ValueChanged(object arg1, double arg2)
        {
            await BLL.ListSelectedCycBinding();
        }
    }
}
