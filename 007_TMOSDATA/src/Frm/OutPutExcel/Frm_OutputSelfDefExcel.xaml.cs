/*
 * Window for exporting data to a user-defined Excel layout, driven entirely by an
 * OutPutSelfDefaultExcelBLL supplied by the caller. The constructor subscribes to the BLL's
 * message and progress events and refreshes the BLL once the window has loaded. Button handlers
 * forward to the BLL to add or remove properties and chart properties, reorder properties, and
 * add, update or delete templates, and they show the BLL's error text when an operation fails. OK
 * picks an .xlsx target, stores it on the BLL and runs the export on a background thread.
 */
using Microsoft.Win32;
using MyUiLibrary;
using MyUiLibrary.WPF;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using QF = AlveTix.OtherModel;
using TMOS_BLL.DataBrowseBLL.OutputExcel;
using System.Diagnostics;

namespace TMOS_DATA.Frm.OutPutExcel
{
    /// <summary>
    /// Frm_OutputSelfDefExcel.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_OutputSelfDefExcel : Window
    {
        public Frm_OutputSelfDefExcel()
        {
            InitializeComponent();
        }

        public OutPutSelfDefaultExcelBLL BLL { get; set; }
        public Frm_OutputSelfDefExcel(OutPutSelfDefaultExcelBLL bLL)
        {
            // The BLL is assigned before InitializeComponent, so it exists while the XAML loads,
            // and its events are attached afterwards.
            this.BLL = bLL;
            InitializeComponent();
            WPFWindowExtend.SetRenderMode(this);
            BLL.MsgBroadCastEvent += BLL_MsgBroadCastEvent;
            BLL.DisProcess += BLL_DisProcess;
            // Refresh runs on Loaded rather than in the constructor, so it happens once the window
            // is shown.
            this.Loaded += Frm_OutputSelfDefExcel_Loaded;
        }

        private void Frm_OutputSelfDefExcel_Loaded(object sender, RoutedEventArgs e)
        {
            this.BLL.Refresh();
        }

        private void BLL_DisProcess(int max, int value, string arg3)
        {
            // Progress comes from the export running under Task.Run, so Invoke moves the update
            // onto the UI thread. grid_process is visible only while the ratio is strictly between
            // 0 and 1. For example, max 40 and value 10 show 0.25, while value 40 or a max of 0
            // collapse the grid and leave the bar full and dimmed.
            this.Dispatcher.Invoke(() =>
            {
                this.lab_Tips.Text = arg3;

                double progress = 0;
                if (max != 0)
                {
                    progress = value * 1.0 / max;
                }

                if (progress < 1 && progress > 0)
                {
                    this.grid_process.Visibility = Visibility.Visible;
                    this.Process.Opacity = 1;
                    this.Process.Value = progress;
                }
                else
                {
                    this.Process.Value = 1;
                    this.Process.Opacity = 0.5;
                    this.grid_process.Visibility = Visibility.Collapsed;
                }
            });


        }

        private void BLL_MsgBroadCastEvent(string arg1, object arg2)
        {
            this.msgbox.MessageShow(arg1, 10);
        }

        private void btn_AddChartPro_Click(object sender, RoutedEventArgs e)
        {
            this.BLL.AddChartPro();
        }

        private void btn_ReChartPro_Click(object sender, RoutedEventArgs e)
        {
            BLL.ReChartPro();
        }

        private void btn_Add_Click(object sender, RoutedEventArgs e)
        {
            this.BLL.AddPro();
        }

        private void btn_Re_Click(object sender, RoutedEventArgs e)
        {
            this.BLL.RePro();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private async void btn_Ok_Click(object sender, RoutedEventArgs e)
        {

            var frm = new System.Windows.Forms.SaveFileDialog();
            frm.Filter = "Excel|*.xlsx";
            if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Output takes no argument, so the target path reaches it by setting FileFullName
                // first.
                BLL.FileFullName = frm.FileName;
                // Task.Run keeps the window responsive during the export; cancelling the save
                // dialog skips the export.
                await Task.Run(() =>
                {
                    BLL.Output();
                });
            }
        }

        private void btn_AddTemp_Click(object sender, RoutedEventArgs e)
        {

            var frm = new Frm_InputString();
            frm.Title = FormatHelper.GetWord("Name");
            // GetValueOrDefault treats a cancelled or closed input dialog (false or null) as a
            // cancel, so no template is added.
            if (!frm.ShowDialog().GetValueOrDefault())
            {
                return;
            }

            var result = BLL.AddTemp(frm.InputString);
            if (!result.IsSuccess)
            {
                msgbox.MessageShow(result.ErrorMessage, 10);
                return;

            }
        }

        private void btn_DeleteTemp_Click(object sender, RoutedEventArgs e)
        {
            BLL.DeleteTemp();
        }

        private void btn_UpdateTemp_Click(object sender, RoutedEventArgs e)
        {
            var result = BLL.UpdateTemp();
            if (!result.IsSuccess)
            {
                msgbox.MessageShow(result.ErrorMessage, 10);
                return;
            }

            // Only an update reports success; adding a template reports only failures, and
            // deleting reports nothing here.
            msgbox.MessageShow(FormatHelper.GetWord("OperationSuccess"), 10);

        }

        /// <summary>
        /// 上移选中的列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_MoveUp_Click(object sender, RoutedEventArgs e)
        {
            BLL.MoveUpProp();
        }

        private void btn_MoveDown_Click(object sender, RoutedEventArgs e)
        {
            BLL.MoveDownProp();
        }
    }
}
