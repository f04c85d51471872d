/*
 * Main window for managing the sections of one project task. It builds a SetSectionBLL, shows its
 * broadcast messages in message boxes and loads up to three help images. Each button then forwards
 * to the BLL or opens a child window given the same BLL, so work done there changes this window's
 * state.
 */
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;
using Section = TMOS_DAL.MODEL.Section;

namespace TMOS_DATA.Frm.SetSection
{
    /// <summary>
    /// Frm_SetSection.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SetSection : Window
    {
        public SetSectionBLL BLL { get => bLL; set => bLL = value; }
        private SetSectionBLL bLL;
        /// <summary>
        /// Toggle state for select-all: it flips on each click, so the first click passes true and
        /// the next passes false.
        /// </summary>
        bool isChoose = false;
        public Frm_SetSection(TMOSProject project,TMOSTask task)
        {
            BLL = new SetSectionBLL(project, task);
            InitializeComponent(); MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
           // Every message the BLL broadcasts appears as a blocking MessageBox; Sender is ignored.
           this.BLL.MsgBroadCastEvent += BLL_MsgBroadCastEvent;
            // Paths are built from the process working directory, not necessarily the executable
            // folder; a missing file leaves its Image control empty.
            string path = Environment.CurrentDirectory + "\\Picture\\断面计算图解.png";
            if (System.IO.File.Exists(path))
            {
                BitmapImage b = new BitmapImage(new Uri(path, UriKind.Absolute));
                img1.Source = b;
            }
            path = Environment.CurrentDirectory + "\\Picture\\断面计算图解2.png";
            if (System.IO.File.Exists(path))
            {
                BitmapImage b = new BitmapImage(new Uri(path, UriKind.Absolute));
                img2.Source = b;
            }
            path = Environment.CurrentDirectory + "\\Picture\\断面计算图解3.png";
            if (System.IO.File.Exists(path))
            {
                BitmapImage b = new BitmapImage(new Uri(path, UriKind.Absolute));
                img3.Source = b;
            }
        }

        private void BLL_MsgBroadCastEvent(string Msg, object Sender=null)
        {
            MessageBox.Show(Msg);
        }

        public Frm_SetSection()
        {
            InitializeComponent();
        }

        private async void btn_Delete_Click(object sender, RoutedEventArgs e)
        {
            // Selected rows are copied first so that awaiting each delete cannot change which
            // items are processed; rows that are not a Section are skipped.
            List<Section> secs = new List<Section>();
            for (int i = 0; i < dg_Sections.SelectedItems.Count; i++)
            {
                Section ss = dg_Sections.SelectedItems[i] as Section;
                if (ss != null)
                {
                    secs.Add(ss);
                }
            }
            // Deletes run one after another, each awaited before the next starts.
            foreach (var o in secs)
            {
               await BLL.Delete(o);
            }
        }

        private void btn_Add_Click(object sender, RoutedEventArgs e)
        {
            Frm_AddSection frm = new Frm_AddSection(BLL);
            if (frm.ShowDialog() == true)
            {
                // Add runs only when the dialog closes with OK.
                BLL.Add();
            }
        }

        private void btn_selectAll_Click(object sender, RoutedEventArgs e)
        {
            BLL.SelectAll(isChoose = !isChoose);
        }

        private async void btn_SetBinding_Click(object sender, RoutedEventArgs e)
        {
           await  BLL.Bind();
        }

        private void btn_CacncelBinding_Click(object sender, RoutedEventArgs e)
        {
            BLL.CancelBind();
        }

        private void btn_PickUpSection_Click(object sender, RoutedEventArgs e)
        {
            // The same picking window opens with 1 here and with 0 from
            // btn_PickUpSectionNoPlugIn_Click.
            new Frm_SetSectionByCad(BLL,1).ShowDialog();
        }

        private void btn_CalSetting_Click(object sender, RoutedEventArgs e)
        {
            // The settings dialog gets the BLL's project and task, not the BLL itself.
            Frm_TaskCalSet frm = new Frm_TaskCalSet(BLL.CurrentProject, BLL.Task);
            frm.ShowDialog();
        }

        private void btn_PickUpSection3D_Click(object sender, RoutedEventArgs e)
        {
            new Frm_SetSectionByViewport3D(BLL).ShowDialog();
        }

        private void btn_PickUpSectionNoPlugIn_Click(object sender, RoutedEventArgs e)
        {
            new Frm_SetSectionByCad(BLL, 0).ShowDialog();
        }

        private void Btn_AddOhterPoint_Click(object sender, RoutedEventArgs e)
        {
            BLL.AddAllPointSection();
        }
    }
}
