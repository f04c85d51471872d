/*
 * WPF dialog that drives an UpLoadToHuananPlatformBLL. The user picks a file, which is copied into
 * the BLL's FileName, and the OK button calls Send. The window subscribes to the BLL's
 * MsgBroadCastEvent in its constructor and unsubscribes on Closed. It uses that event to show each
 * result message and restore the upload button.
 */
using System;
using System.Net.Sockets;
using TMOS_BLL;
using QuariLor;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using TMOS_BLL.OperationBLL.SaveAs;
using AlveTix;
using TMOS_BLL.UpLoadToPlatFrom;
using QuariLor.TraverseNet.Model;
using FreeSqlEx;
using QuariLor.TraverseNet.Adjust;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace SeldeNex
{
    /// <summary>
    /// Frm_Send.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_Send : Window
    {
        UpLoadToHuananPlatformBLL bLL;

        public UpLoadToHuananPlatformBLL BLL
        {
            get
            {
                return bLL;
            }

            set { bLL = value; }
        }

        /// <summary>
        /// Set on close or cancel so that a message arriving after the window has gone is dropped
        /// rather than shown.
        /// </summary>
        bool isClose = false;
        public Frm_Send(UpLoadToHuananPlatformBLL bLL)
        {
            BLL = bLL;
            InitializeComponent();
            BLL.MsgBroadCastEvent += SendBLL_MsgBroadCastEvent;
            Closed += (s, args) =>
            {
                isClose = true;
                bLL.MsgBroadCastEvent -= SendBLL_MsgBroadCastEvent;
            };
        }

        private void SendBLL_MsgBroadCastEvent(string Msg, object sender = null)
        {
            if (isClose)
            {
                return;
            }
            System.Windows.MessageBox.Show(Msg);
            // The event can be raised from a thread-pool thread, so the button changes are
            // marshalled onto the UI thread.
            Dispatcher.Invoke(new Action(delegate
            {
                btn_ok.IsEnabled = true;
                btn_ok.Content = "上传";
            }));
        }

        private void btn_open_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog o = new OpenFileDialog();
            if (o.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The chained assignment puts the chosen path in both the text box and the BLL,
                // which reads FileName when Send runs.
                BLL.FileName = txt_FileName.Text = o.FileName;
            }
        }

        private void btn_Cacnel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window that was opened with ShowDialog.
            DialogResult = false;
            isClose = true;
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            BLL.Send();
            btn_ok.IsEnabled = false;
            btn_ok.Content = "上传中...";
        }
    }
}
