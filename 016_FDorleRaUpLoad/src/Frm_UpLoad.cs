/*
 * Dialog that edits the plug-in's server, port, serial number, project, task and cycle, writing
 * each change straight into the FDorleRaPlatformBLL it was given, and starts the upload. Choosing
 * a project refills the task list, and choosing a task refills the cycle list from 1 to MaxCyc, so
 * the choices cascade in that order. The upload button stays disabled until a broadcast message
 * arrives from the plug-in.
 */
using System;
using System.Windows.Forms;
using TMOS_BLL;
using TMOS_DAL.MODEL;

namespace FDorleRaUpLoad
{
    public partial class Frm_UpLoad : Form
    {
        FDorleRaPlatformBLL FDorleRaPlatformBLL;
        public Frm_UpLoad(FDorleRaPlatformBLL fDorleRaPlatformBLL)
        {
            this.FDorleRaPlatformBLL = fDorleRaPlatformBLL;
            InitializeComponent();
            // Status messages re-enable the upload button, so this subscription is what ends the
            // busy state.
            this.FDorleRaPlatformBLL.MsgBroadCastEvent += FDorleRaPlatformBLL_MsgBroadCastEvent;
        }
        /// <summary>
        /// May be called from a thread-pool thread, so the button is updated through Invoke.
        /// Errors, such as the form closing in the meantime, are swallowed.
        /// </summary>
        private void FDorleRaPlatformBLL_MsgBroadCastEvent(string Msg, object sender=null)
        {
            try
            {
                if ((!this.Disposing) && (!this.IsDisposed))
                {
                    MessageBox.Show(Msg);
                    this.Invoke(new EventHandler((e, f) =>
                    {
                        btn_Upload.Enabled = true;
                        btn_Upload.Text = "上传";
                    }));
                }
            }
            catch { }
        }
        private void Frm_UpLoad_Load(object sender, EventArgs e)
        {
            txt_Ip.Text = this.FDorleRaPlatformBLL.Server;
            txt_Port.Text = this.FDorleRaPlatformBLL.Port.ToString();
            txt_liushuihao.Text = this.FDorleRaPlatformBLL.Liushuihao;
            foreach (TMOSProject p in this.FDorleRaPlatformBLL.Projects)
            {
                cmb_project.Items.Add(p);
            }
            cmb_project.DisplayMember = "ProjectName";
            // Setting the project item fires its change handler, which fills cmb_task, so the task
            // can only be restored after this line.
            cmb_project.SelectedItem = this.FDorleRaPlatformBLL.SelectProject;
            cmb_task.SelectedItem = this.FDorleRaPlatformBLL.SelectTask;
        }

        private void txt_Ip_TextChanged(object sender, EventArgs e)
        {
            this.FDorleRaPlatformBLL.Server = txt_Ip.Text;
        }

        private void txt_Port_TextChanged(object sender, EventArgs e)
        {
            int port;
            // Text that is not a number is ignored, and the last valid port is kept.
            if(int.TryParse(txt_Port.Text, out port))
            {
                this.FDorleRaPlatformBLL.Port = port;
            }
        }

        private void txt_liushuihao_TextChanged(object sender, EventArgs e)
        {
            this.FDorleRaPlatformBLL.Liushuihao = txt_liushuihao.Text;
        }

        private void cmb_project_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmb_project.SelectedItem != null)
            {
                this.FDorleRaPlatformBLL.SelectProject = cmb_project.SelectedItem as TMOSProject;
                cmb_task.Items.Clear();
                foreach (TMOSTask t in this.FDorleRaPlatformBLL.Tasks)
                {
                    cmb_task.Items.Add(t);
                }
                cmb_task.DisplayMember = "TaskName";
            }
        }

        private void cmb_task_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmb_task.SelectedItem != null)
            {
                this.FDorleRaPlatformBLL.SelectTask = cmb_task.SelectedItem as TMOSTask;
                cmb_Cyc.Items.Clear();
                // Cycles run from 1 to MaxCyc; for example, MaxCyc 3 gives 1, 2 and 3, and 0 gives
                // an empty list.
                for(int i=1;i<= FDorleRaPlatformBLL.MaxCyc;i++)
                {
                    cmb_Cyc.Items.Add(i);
                }
            }
        }

        private void cmb_Cyc_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(cmb_Cyc.SelectedItem!=null)
            {
                if(int.TryParse(cmb_Cyc.SelectedItem.ToString(),out int cyc))
                this.FDorleRaPlatformBLL.TargetCyc = cyc;
            }
        }

        private void btn_Upload_Click(object sender, EventArgs e)
        {
            // The message handler re-enables the button, and it also runs when UpLoad returns
            // early because a selection is missing.
            btn_Upload.Enabled = false;
            btn_Upload.Text = "上传中...";
            FDorleRaPlatformBLL.UpLoad();
        }

        private void ckb_Store_CheckedChanged(object sender, EventArgs e)
        {
            // UpLoad reads this to decide whether the settings are saved or cleared.
            this.FDorleRaPlatformBLL.Remenber = this.ckb_Store.Checked;
        }
    }
}
