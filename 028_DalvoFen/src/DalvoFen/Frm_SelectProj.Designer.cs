namespace DalvoFen
{
    partial class Frm_SelectProj
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lab_JCLX = new System.Windows.Forms.Label();
            this.lab_projectList = new System.Windows.Forms.Label();
            this.cmb_ProjectList = new System.Windows.Forms.ComboBox();
            this.cmb_jclx = new System.Windows.Forms.ComboBox();
            this.lab_file = new System.Windows.Forms.Label();
            this.txt_ = new System.Windows.Forms.TextBox();
            this.ckb_Store = new System.Windows.Forms.CheckBox();
            this.btn_Send = new System.Windows.Forms.Button();
            this.btn_Open = new System.Windows.Forms.Button();
            this.lab_msg = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lab_JCLX
            // 
            this.lab_JCLX.AutoSize = true;
            this.lab_JCLX.Location = new System.Drawing.Point(37, 80);
            this.lab_JCLX.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lab_JCLX.Name = "lab_JCLX";
            this.lab_JCLX.Size = new System.Drawing.Size(109, 20);
            this.lab_JCLX.TabIndex = 4;
            this.lab_JCLX.Text = "监测类型：";
            // 
            // lab_projectList
            // 
            this.lab_projectList.AutoSize = true;
            this.lab_projectList.Location = new System.Drawing.Point(37, 33);
            this.lab_projectList.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lab_projectList.Name = "lab_projectList";
            this.lab_projectList.Size = new System.Drawing.Size(109, 20);
            this.lab_projectList.TabIndex = 3;
            this.lab_projectList.Text = "监测项目：";
            // 
            // cmb_ProjectList
            // 
            this.cmb_ProjectList.FormattingEnabled = true;
            this.cmb_ProjectList.Location = new System.Drawing.Point(148, 29);
            this.cmb_ProjectList.Margin = new System.Windows.Forms.Padding(4);
            this.cmb_ProjectList.Name = "cmb_ProjectList";
            this.cmb_ProjectList.Size = new System.Drawing.Size(200, 28);
            this.cmb_ProjectList.TabIndex = 5;
            this.cmb_ProjectList.SelectedIndexChanged += new System.EventHandler(this.cmb_ProjectList_SelectedIndexChanged);
            // 
            // cmb_jclx
            // 
            this.cmb_jclx.FormattingEnabled = true;
            this.cmb_jclx.Location = new System.Drawing.Point(148, 76);
            this.cmb_jclx.Margin = new System.Windows.Forms.Padding(4);
            this.cmb_jclx.Name = "cmb_jclx";
            this.cmb_jclx.Size = new System.Drawing.Size(200, 28);
            this.cmb_jclx.TabIndex = 6;
            this.cmb_jclx.SelectedIndexChanged += new System.EventHandler(this.cmb_jclx_SelectedIndexChanged);
            // 
            // lab_file
            // 
            this.lab_file.AutoSize = true;
            this.lab_file.Location = new System.Drawing.Point(76, 135);
            this.lab_file.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lab_file.Name = "lab_file";
            this.lab_file.Size = new System.Drawing.Size(69, 20);
            this.lab_file.TabIndex = 7;
            this.lab_file.Text = "文件：";
            // 
            // txt_
            // 
            this.txt_.Location = new System.Drawing.Point(148, 131);
            this.txt_.Margin = new System.Windows.Forms.Padding(4);
            this.txt_.Name = "txt_";
            this.txt_.Size = new System.Drawing.Size(132, 30);
            this.txt_.TabIndex = 10;
            // 
            // ckb_Store
            // 
            this.ckb_Store.AutoSize = true;
            this.ckb_Store.Checked = true;
            this.ckb_Store.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckb_Store.Location = new System.Drawing.Point(132, 183);
            this.ckb_Store.Margin = new System.Windows.Forms.Padding(4);
            this.ckb_Store.Name = "ckb_Store";
            this.ckb_Store.Size = new System.Drawing.Size(151, 24);
            this.ckb_Store.TabIndex = 12;
            this.ckb_Store.Text = "记住我的设置";
            this.ckb_Store.UseVisualStyleBackColor = true;
            this.ckb_Store.CheckedChanged += new System.EventHandler(this.ckb_Store_CheckedChanged);
            // 
            // btn_Send
            // 
            this.btn_Send.Location = new System.Drawing.Point(148, 227);
            this.btn_Send.Margin = new System.Windows.Forms.Padding(4);
            this.btn_Send.Name = "btn_Send";
            this.btn_Send.Size = new System.Drawing.Size(100, 31);
            this.btn_Send.TabIndex = 11;
            this.btn_Send.Text = "发送";
            this.btn_Send.UseVisualStyleBackColor = true;
            this.btn_Send.Click += new System.EventHandler(this.btn_Send_Click);
            // 
            // btn_Open
            // 
            this.btn_Open.Location = new System.Drawing.Point(289, 128);
            this.btn_Open.Margin = new System.Windows.Forms.Padding(4);
            this.btn_Open.Name = "btn_Open";
            this.btn_Open.Size = new System.Drawing.Size(60, 31);
            this.btn_Open.TabIndex = 13;
            this.btn_Open.Text = "...";
            this.btn_Open.UseVisualStyleBackColor = true;
            this.btn_Open.Click += new System.EventHandler(this.btn_Open_Click);
            // 
            // lab_msg
            // 
            this.lab_msg.AutoSize = true;
            this.lab_msg.Location = new System.Drawing.Point(71, 263);
            this.lab_msg.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lab_msg.Name = "lab_msg";
            this.lab_msg.Size = new System.Drawing.Size(0, 20);
            this.lab_msg.TabIndex = 14;
            // 
            // Frm_SelectProj
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(409, 303);
            this.Controls.Add(this.lab_msg);
            this.Controls.Add(this.btn_Open);
            this.Controls.Add(this.ckb_Store);
            this.Controls.Add(this.btn_Send);
            this.Controls.Add(this.txt_);
            this.Controls.Add(this.lab_file);
            this.Controls.Add(this.cmb_jclx);
            this.Controls.Add(this.cmb_ProjectList);
            this.Controls.Add(this.lab_JCLX);
            this.Controls.Add(this.lab_projectList);
            this.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Frm_SelectProj";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "选择上传项目和文件";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Frm_SelectProj_FormClosing);
            this.Load += new System.EventHandler(this.Frm_SelectProj_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label lab_JCLX;
        private System.Windows.Forms.Label lab_projectList;
        private System.Windows.Forms.ComboBox cmb_ProjectList;
        private System.Windows.Forms.ComboBox cmb_jclx;
        private System.Windows.Forms.Label lab_file;
        private System.Windows.Forms.TextBox txt_;
        private System.Windows.Forms.CheckBox ckb_Store;
        private System.Windows.Forms.Button btn_Send;
        private System.Windows.Forms.Button btn_Open;
        private System.Windows.Forms.Label lab_msg;
    }
}
