/*
 * Window that manages original-data replacement entries for one task and database through
 * SetOrglDReplacementBLL. The window stays thin: add, search and delete buttons call BLL methods
 * directly. BLL broadcast messages appear in msgbox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm
{
    /// <summary>
    /// Frm_SetOrgldReplacement.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SetOrgldReplacement : Window
    {
        public TMOS_BLL.DataBrowseBLL.SetOrglDReplacementBLL BLL { get; set; }
        public Frm_SetOrgldReplacement(long taskId, string db)
        {
            BLL = new TMOS_BLL.DataBrowseBLL.SetOrglDReplacementBLL(taskId, db);
            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
            // Subscribing before Refresh means any message Refresh broadcasts is already shown.
            BLL.MsgBroadCastEvent += BLL_MsgBroadCastEvent;
            BLL.Refresh();
        }
        /// <summary>
        /// Creates no BLL, so the button handlers need BLL to be assigned through the property
        /// first.
        /// </summary>
        public Frm_SetOrgldReplacement()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows only the text; the object argument is ignored, and 10 is passed through to
        /// MessageShow as given.
        /// </summary>
        private void BLL_MsgBroadCastEvent(string arg1, object arg2)
        {
            msgbox.MessageShow(arg1, 10);
        }

        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            // Copies the selected rows that are OriglDataReplace and skips any other item in the
            // selection. An empty selection passes an empty list to Delete.
            List<OriglDataReplace> list = new List<OriglDataReplace>(dg_replacement.SelectedItems.Count);
            for (int i = 0; i < dg_replacement.SelectedItems.Count; i++)
            {
                if (dg_replacement.SelectedItems[i] is OriglDataReplace origl)
                    list.Add(origl);
            }
            BLL.Delete(list);
        }

        private void btn_Search_Click(object sender, RoutedEventArgs e)
        {
            BLL.Search();
        }

        private void btn_Add_Click(object sender, RoutedEventArgs e)
        {
            BLL.Add();
        }
    }
}
