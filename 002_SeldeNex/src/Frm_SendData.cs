/*
 * Windows Forms variant of the send dialog, laid out in code, that edits the server, port and file
 * for an UpLoadToHuananPlatformBLL. Each text box writes its value into the BLL as it changes, and
 * Load seeds the IP and port boxes from the BLL. The send button calls Send, and the BLL's
 * MsgBroadCastEvent then shows the outcome and re-enables the button.
 */
using System;
using System.Windows.Forms;
using System.Net.Sockets;

namespace SeldeNex
{
    public class Frm_SendData : Form
    {
        UpLoadToHuananPlatformBLL SendBLL;
        public Frm_SendData(UpLoadToHuananPlatformBLL SendBLL)
        {
            this.SendBLL = SendBLL;
            InitializeComponent();
            SendBLL.MsgBroadCastEvent += SendBLL_MsgBroadCastEvent;
        }

        private void SendBLL_MsgBroadCastEvent(string Msg, object sender = null)
        {
            try
            {
                // Skips messages that arrive while or after the form is disposed; any other
                // exception from showing the message or invoking is swallowed by the empty catch.
                if (!(Disposing || IsDisposed))
                {
                    MessageBox.Show(Msg);
                    // Invoke marshals the button reset onto the UI thread, since the event may
                    // fire on a worker thread.
                    Invoke(new EventHandler(delegate (object e, EventArgs o)
                    {
                        btn_Send.Enabled = true;
                        btn_Send.Text = "上传";
                    }));
                }
            }
            catch { };
        }

        private void btn_Send_Click(object sender, EventArgs e)
        {
            SendBLL.Send();
            btn_Send.Enabled = false;
            btn_Send.Text = "上传中...";
        }
        private void btn_Open_Click(object sender, EventArgs e)
        {
            OpenFileDialog o = new OpenFileDialog();
            if(o.ShowDialog()==DialogResult.OK)
            {
                txt_file.Text = o.FileName;
            }
        }

        private void Frm_SendData_FormClosing(object sender, FormClosingEventArgs e)
        {

        }

        private void txt_IP_TextChanged(object sender, EventArgs e)
        {
            SendBLL.Server = txt_IP.Text;
        }

        private void txt_port_TextChanged(object sender, EventArgs e)
        {
            int port;
            // Only a parseable value is pushed, so typing "80a" leaves the BLL on the last valid
            // port, for example 80.
            if (int.TryParse(txt_port.Text, out port))
            {
                SendBLL.Port = port;
            }
        }

        private void txt_file_TextChanged(object sender, EventArgs e)
        {
            // Blank or whitespace-only text is ignored, which keeps the previously set FileName.
            if (string.IsNullOrEmpty(txt_file.Text.Trim()))
            {
                return;
            }
            SendBLL.FileName = txt_file.Text;
        }

        private void Frm_SendData_Load(object sender, EventArgs e)
        {
            // Setting these boxes fires their TextChanged handlers, which write the same values
            // back into the BLL.
            txt_IP.Text = SendBLL.Server.ToString();
            txt_port.Text = SendBLL.Port.ToString();

        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lab_Host = new System.Windows.Forms.Label();
            this.lab_Port = new System.Windows.Forms.Label();
            this.lab_file = new System.Windows.Forms.Label();
            this.btn_Send = new System.Windows.Forms.Button();
            this.txt_IP = new System.Windows.Forms.TextBox();
            this.txt_port = new System.Windows.Forms.TextBox();
            this.txt_file = new System.Windows.Forms.TextBox();
            this.btn_Open = new System.Windows.Forms.Button();
            this.ckb_Store = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lab_Host
            // 
            this.lab_Host.AutoSize = true;
            this.lab_Host.Location = new System.Drawing.Point(62, 43);
            this.lab_Host.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lab_Host.Name = "lab_Host";
            this.lab_Host.Size = new System.Drawing.Size(109, 20);
            this.lab_Host.TabIndex = 0;
            this.lab_Host.Text = "服务器IP：";
            // 
            // lab_Port
            // 
            this.lab_Port.AutoSize = true;
            this.lab_Port.Location = new System.Drawing.Point(102, 96);
            this.lab_Port.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lab_Port.Name = "lab_Port";
            this.lab_Port.Size = new System.Drawing.Size(69, 20);
            this.lab_Port.TabIndex = 1;
            this.lab_Port.Text = "端口：";
            // 
            // lab_file
            // 
            this.lab_file.AutoSize = true;
            this.lab_file.Location = new System.Drawing.Point(102, 148);
            this.lab_file.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lab_file.Name = "lab_file";
            this.lab_file.Size = new System.Drawing.Size(69, 20);
            this.lab_file.TabIndex = 2;
            this.lab_file.Text = "文件：";
            // 
            // btn_Send
            // 
            this.btn_Send.Location = new System.Drawing.Point(298, 249);
            this.btn_Send.Margin = new System.Windows.Forms.Padding(4);
            this.btn_Send.Name = "btn_Send";
            this.btn_Send.Size = new System.Drawing.Size(100, 31);
            this.btn_Send.TabIndex = 3;
            this.btn_Send.Text = "发送";
            this.btn_Send.UseVisualStyleBackColor = true;
            this.btn_Send.Click += new System.EventHandler(this.btn_Send_Click);
            // 
            // txt_IP
            // 
            this.txt_IP.Location = new System.Drawing.Point(174, 39);
            this.txt_IP.Margin = new System.Windows.Forms.Padding(4);
            this.txt_IP.Name = "txt_IP";
            this.txt_IP.Size = new System.Drawing.Size(224, 30);
            this.txt_IP.TabIndex = 4;
            this.txt_IP.TextChanged += new System.EventHandler(this.txt_IP_TextChanged);
            // 
            // txt_port
            // 
            this.txt_port.Location = new System.Drawing.Point(174, 92);
            this.txt_port.Margin = new System.Windows.Forms.Padding(4);
            this.txt_port.Name = "txt_port";
            this.txt_port.Size = new System.Drawing.Size(96, 30);
            this.txt_port.TabIndex = 5;
            this.txt_port.TextChanged += new System.EventHandler(this.txt_port_TextChanged);
            // 
            // txt_file
            // 
            this.txt_file.Location = new System.Drawing.Point(174, 144);
            this.txt_file.Margin = new System.Windows.Forms.Padding(4);
            this.txt_file.Name = "txt_file";
            this.txt_file.Size = new System.Drawing.Size(169, 30);
            this.txt_file.TabIndex = 6;
            this.txt_file.TextChanged += new System.EventHandler(this.txt_file_TextChanged);
            // 
            // btn_Open
            // 
            this.btn_Open.Location = new System.Drawing.Point(351, 141);
            this.btn_Open.Margin = new System.Windows.Forms.Padding(4);
            this.btn_Open.Name = "btn_Open";
            this.btn_Open.Size = new System.Drawing.Size(47, 31);
            this.btn_Open.TabIndex = 8;
            this.btn_Open.Text = "...";
            this.btn_Open.UseVisualStyleBackColor = true;
            this.btn_Open.Click += new System.EventHandler(this.btn_Open_Click);
            // 
            // ckb_Store
            // 
            this.ckb_Store.AutoSize = true;
            this.ckb_Store.Checked = true;
            this.ckb_Store.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckb_Store.Location = new System.Drawing.Point(174, 190);
            this.ckb_Store.Margin = new System.Windows.Forms.Padding(4);
            this.ckb_Store.Name = "ckb_Store";
            this.ckb_Store.Size = new System.Drawing.Size(151, 24);
            this.ckb_Store.TabIndex = 9;
            this.ckb_Store.Text = "记住我的设置";
            this.ckb_Store.UseVisualStyleBackColor = true;
            // 
            // Frm_SendData
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(474, 293);
            this.Controls.Add(this.ckb_Store);
            this.Controls.Add(this.btn_Open);
            this.Controls.Add(this.txt_file);
            this.Controls.Add(this.txt_port);
            this.Controls.Add(this.txt_IP);
            this.Controls.Add(this.btn_Send);
            this.Controls.Add(this.lab_file);
            this.Controls.Add(this.lab_Port);
            this.Controls.Add(this.lab_Host);
            this.Font = new System.Drawing.Font("幼圆", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Frm_SendData";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TCP/IP数据发送";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Frm_SendData_FormClosing);
            this.Load += new System.EventHandler(this.Frm_SendData_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private Label lab_Host;
        private Label lab_Port;
        private Label lab_file;
        private Button btn_Send;
        private TextBox txt_IP;
        private TextBox txt_port;
        private TextBox txt_file;
        private Button btn_Open;
        private CheckBox ckb_Store;
    }
}
