/*
 * Manages default base bindings for points through a CycBaseBLL built for the given project and
 * task. The user can set bindings by hand, select or clear all rows, run an automatic assignment
 * within a search range of two periods, and find a point by name. Loading and progress reporting
 * work the same way as in the period base window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL;
using TMOS_DAL.MODEL;
using QuariLor;
namespace TMOS_DATA.Frm.SetCycBase
{
    /// <summary>
    /// Frm_SetDefaultBase.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SetDefaultBase : Window
    {
        public CycBaseBLL BLL { get; set; }
        public Frm_SetDefaultBase(TMOSProject prj, TMOSTask task)
        {
            BLL = new CycBaseBLL(prj, task);
            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
            BLL.DisProcess += BLL_DisProcess;
            BLL.MsgBroadCastEvent += BLL_MsgBroadCastEvent;
            Loaded += Frm_SetDefaultBase_Loaded;
        }


        private async  void Frm_SetDefaultBase_Loaded(object sender, RoutedEventArgs e)
        {
            await BLL.RefreshAsync();
        }

        public Frm_SetDefaultBase()
        {
            InitializeComponent();
        }

        private void BLL_MsgBroadCastEvent(string arg1, object arg2)
        {
            msgbox.MessageShow(arg1, 10);
        }

        /// <summary>
        /// Called through the Dispatcher so the event can come from any thread. With max 0 the
        /// progress counts as 1, and the bar is hidden. Only values strictly between 0 and 1 show
        /// it, so 5 of 20 shows 0.25.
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

        private async void btn_Set_Click(object sender, RoutedEventArgs e)
        {
            await BLL.SetDefaultBinding();
        }

        /// <summary>
        /// The first click selects all default bindings and the second clears them. The state is
        /// kept here, not read from the rows.
        /// </summary>
        bool selectAll = false;
        private void btn_selectAll_Click(object sender, RoutedEventArgs e)
        {
            selectAll = !selectAll; 
            BLL.SelectedDefaultBindListsAll(selectAll);
        }

        private async  void btn_AutoSet_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult res = MessageBox.Show(FormatHelper.GetWord("ConfirmSelectPeriodOfPointAsBasePeroid"), FormatHelper.GetWord("Tips"), MessageBoxButton.YesNo);
            if (res != MessageBoxResult.Yes) return;

            // After the user confirms, a second dialog bounded by TheMaxCYC asks for the minimum
            // and maximum search periods. Closing it without OK stops the whole operation.
            Frm_SelectTwoCyc frm = new Frm_SelectTwoCyc(BLL.TheMaxCYC, $"{FormatHelper.GetWord("MinSearchPeriod")}: ", $"{FormatHelper.GetWord("MaxSearchPeriod")}: ");
            bool? dr = frm.ShowDialog();
            if (dr != true)
            {
                return;
            }

            await BLL.AutoSetDefaultBinding(frm.SelectedCyc1, frm.SelectedCyc2);
        }

        private void btn_Search_Click(object sender, RoutedEventArgs e)
        {
            // The period picker is turned off because only point names matter here.
            Frm_SearchPoint frm = new Frm_SearchPoint(BLL.DefaultBaseKeys, nameof(CycBindingBaseKey.POINT_NAME)) { IsCycSelectable= false };
            frm.FiltFunction = (str, obj) =>
            {
                // Matches when the point name contains the typed text, using string.Contains,
                // which is case-sensitive.
                return ((obj as CycBindingBaseKey) as AccVarBaseInfo).POINT_NAME.Contains(str);
            };
            frm.OnConfirmSelection = (selections) =>
            {
                // Scrolls the grid to the first selected key. An empty selection leaves the grid
                // unchanged.
                if (selections.Count == 0) return;

                dg.ScrollIntoView(selections[0]);
            };
            frm.ShowDialog();
        }
    }
}
