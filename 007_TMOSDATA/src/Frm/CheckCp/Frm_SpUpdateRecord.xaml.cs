/*
 * Window listing study point update records through an UpDateRecordBLL built from a project and
 * task. The BLL is refreshed when the window loads and its broadcast messages are shown through
 * msg. The buttons restore via ReCover or delete the records selected in DG_StudyPoints.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TMOS_DAL.MODEL;
using TMOS_BLL.DataBrowseBLL.CheckControlPoint;
using System.Windows.Threading;
using MyUiLibrary.WPF;

namespace TMOS_DATA.Frm.CheckCp
{
    /// <summary>
    /// Frm_SpUpdateRecord.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SpUpdateRecord : System.Windows.Window
    {
        public UpDateRecordBLL BLL { get; set; }
        public Frm_SpUpdateRecord(TMOSProject fmosProject, TMOSTask task)
        {
            BLL = new UpDateRecordBLL(fmosProject,task);
            InitializeComponent();
            this.SetRenderMode();
            BLL.MsgBroadCastEvent += BLL_MsgBroadCastEvent;
            // Loaded is wired only in this constructor, so the parameterless one neither creates
            // BLL nor refreshes.
            this.Loaded += Frm_SpUpdateRecord_Loaded;
        }

        public Frm_SpUpdateRecord()
        {
            InitializeComponent();
        }

        private void Frm_SpUpdateRecord_Loaded(object sender, RoutedEventArgs e)
        {
            this.BLL.Refresh();
        }

        private void BLL_MsgBroadCastEvent(string arg1, object arg2)
        {
            // Shown directly without Dispatcher.Invoke, so it runs on whichever thread raises the
            // event.
            msg.MessageShow(arg1);
        }

        private void btn_ReCover_Click(object sender, RoutedEventArgs e)
        {
            BLL.ReCover();
        }

        private void btn_Delete_Click(object sender, RoutedEventArgs e)
        {
            // Each selected item is added after an as-cast; an empty selection hands Delete an
            // empty list.
            List<StudyPointUpDateRecord> recordToDelete = new List<StudyPointUpDateRecord>();
            foreach (var item in DG_StudyPoints.SelectedItems)
            {
                recordToDelete.Add(item as StudyPointUpDateRecord);
            }
            BLL.Delete(recordToDelete);
        }
    }
}
