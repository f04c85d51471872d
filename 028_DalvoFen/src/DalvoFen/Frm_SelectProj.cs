/*
 * Lets the user pick a project, a monitoring type and one or more files, then asks SendBLL to send
 * them. Load calls GetProjectList. SendBLL then raises PropertyChangedEvent with a property name,
 * and the form rebinds or reselects the matching combo box. The user's choices flow back into
 * SendBLL.SelectedXm, SelectedJcx and FileNames. The two event handlers subscribed in the
 * constructor are removed again on FormClosing.
 */
using FMOS_COM_INTERFACE;
using System;
using System.IO;
using System.Windows.Forms;

namespace DalvoFen
{
    public partial class Frm_SelectProj : Form
    {
        SendBLL SendBLL;
        public Frm_SelectProj(SendBLL SendBLL)
        {
            this.SendBLL = SendBLL;
            InitializeComponent();
            this.SendBLL.MsgBroadCastEvent += SendBLL_MsgBroadCastEvent;
            this.SendBLL.PropertyChangedEvent+=SendBLL_PropertyChangedEvent;
        }

        /// <summary>
        /// Dispatches on the property name that SendBLL passes, and any other name is ignored.
        /// Binding a new DataSource can change the selected index, which runs the
        /// SelectedIndexChanged handler and writes the new item back into SendBLL.
        /// </summary>
        private void SendBLL_PropertyChangedEvent(string msg)
        {
            switch (msg)
            {
                case "Lxm":
                    this.Invoke(new EventHandler((a, b) =>
                    {
                        
                            this.cmb_ProjectList.DataSource = this.SendBLL.Lxm;
                            // DisplayMember names the XmInfo property shown as each item's text.
                            this.cmb_ProjectList.DisplayMember = "GongChengMC";
                       
                    }));
                    break;
                case "Jcxm":
                    this.Invoke(new EventHandler((a, b) =>
                    {
                        
                            this.cmb_jclx.DataSource = this.SendBLL.Jcxm;
                            this.cmb_jclx.DisplayMember = "AdjustorClassName";
                        
                    }));
                    break;
                case "SelectedXm":
                    this.Invoke(new EventHandler((a, b) =>
                    {
                        this.cmb_ProjectList.SelectedItem = this.SendBLL.SelectedXm;
                    }));
                    break;
                case "SelectedJcx":
                    this.Invoke(new EventHandler((a, b) =>
                    {
                        this.cmb_jclx.SelectedItem = this.SendBLL.SelectedJcx;
                    }));
                    break;
                default:
                    break;
            }
        }

        private void SendBLL_MsgBroadCastEvent(string msg)
        {
            this.Invoke(new EventHandler((a, b) =>
            {
                this.lab_msg.Text = msg;
            }));
        }

        /// <summary>
        /// Fetching in Load rather than in the constructor means the window handle exists before
        /// any PropertyChangedEvent handler calls Invoke.
        /// </summary>
        private void Frm_SelectProj_Load(object sender, EventArgs e)
        {
            this.SendBLL.GetProjectList();
        }

        private void cmb_ProjectList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The as cast yields null when nothing is selected, and btn_Send_Click tests for
            // exactly that null.
            this.SendBLL.SelectedXm = this.cmb_ProjectList.SelectedItem as XmInfo;
        }

        private void cmb_jclx_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SendBLL.SelectedJcx = this.cmb_jclx.SelectedItem as Jcxm;
        }

        /// <summary>
        /// FileNames is replaced only when the dialog returns OK, so Cancel keeps the earlier
        /// choice. The text box is rebuilt from bare file names, each followed by ";". For example,
        /// C:\a\x.txt and C:\b\y.csv show as "x.txt;y.csv;".
        /// </summary>
        private void btn_Open_Click(object sender, EventArgs e)
        {
            OpenFileDialog ope = new OpenFileDialog();
            ope.Multiselect = true;
           if( ope.ShowDialog() == DialogResult.OK)
           {
               this.SendBLL.FileNames = ope.FileNames;
               this.txt_.Text = "";
               foreach (string fileName in this.SendBLL.FileNames)
               {
                   this.txt_.Text += (Path.GetFileName(fileName) + ";");
               }
           }
        }

        /// <summary>
        /// The checks run in order, and only the first failing one sets lab_msg. Send() is called
        /// only when a project, a monitoring type and at least one file are all set.
        /// </summary>
        private void btn_Send_Click(object sender, EventArgs e)
        {
            if (this.SendBLL.SelectedXm == null)
            {
                this.lab_msg.Text = "必须选择项目";
            }
            else if (this.SendBLL.SelectedJcx == null)
            {
                this.lab_msg.Text = "必须选择监测类型";
            }
            else if (this.SendBLL.FileNames.Length < 1)
            {
                this.lab_msg.Text = "必须选择文件";
            }
            else
            {
                this.SendBLL.Send();
            }
        }

        /// <summary>
        /// SendBLL outlives this dialog, and every ShowDialog from the login form builds a new
        /// instance that subscribes again. Removing the handlers stops SendBLL from calling into
        /// closed forms and keeps them from piling up.
        /// </summary>
        private void Frm_SelectProj_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.SendBLL.MsgBroadCastEvent -= SendBLL_MsgBroadCastEvent;
            this.SendBLL.PropertyChangedEvent -= SendBLL_PropertyChangedEvent;
        }

        /// <summary>
        /// This sets RemenberDefaultXm, a flag separate from the Remenber flag that the login form
        /// sets.
        /// </summary>
        private void ckb_Store_CheckedChanged(object sender, EventArgs e)
        {
            this.SendBLL.RemenberDefaultXm = ckb_Store.Checked;
        }
    }
}
