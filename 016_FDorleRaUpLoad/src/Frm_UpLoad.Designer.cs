namespace FDorleRaUpLoad
{
    partial class Frm_UpLoad
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.txt_Port = new System.Windows.Forms.TextBox();
            this.txt_Ip = new System.Windows.Forms.TextBox();
            this.lab_port = new System.Windows.Forms.Label();
            this.lab_host = new System.Windows.Forms.Label();
            this.lab_project = new System.Windows.Forms.Label();
            this.cmb_project = new System.Windows.Forms.ComboBox();
            this.cmb_task = new System.Windows.Forms.ComboBox();
            this.lab_Task = new System.Windows.Forms.Label();
            this.cmb_Cyc = new System.Windows.Forms.ComboBox();
            this.lab_Cyc = new System.Windows.Forms.Label();
            this.txt_liushuihao = new System.Windows.Forms.TextBox();
            this.lab_liushuihao = new System.Windows.Forms.Label();
            this.ckb_Store = new System.Windows.Forms.CheckBox();
            this.btn_Upload = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txt_Port
            // 
            this.txt_Port.Location = new System.Drawing.Point(228, 66);
            this.txt_Port.Margin = new System.Windows.Forms.Padding(5);
            this.txt_Port.Name = "txt_Port";
            this.txt_Port.Size = new System.Drawing.Size(164, 29);
            this.txt_Port.TabIndex = 15;
            this.txt_Port.TextChanged += new System.EventHandler(this.txt_Port_TextChanged);
            // 
            // txt_Ip
            // 
            this.txt_Ip.Location = new System.Drawing.Point(228, 20);
            this.txt_Ip.Margin = new System.Windows.Forms.Padding(5);
            this.txt_Ip.Name = "txt_Ip";
            this.txt_Ip.Size = new System.Drawing.Size(164, 29);
            this.txt_Ip.TabIndex = 14;
            this.txt_Ip.TextChanged += new System.EventHandler(this.txt_Ip_TextChanged);
            // 
            // lab_port
            // 
            this.lab_port.AutoSize = true;
            this.lab_port.Location = new System.Drawing.Point(75, 72);
            this.lab_port.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lab_port.Name = "lab_port";
            this.lab_port.Size = new System.Drawing.Size(123, 19);
            this.lab_port.TabIndex = 17;
            this.lab_port.Text = "服务器端口：";
            // 
            // lab_host
            // 
            this.lab_host.AutoSize = true;
            this.lab_host.Location = new System.Drawing.Point(95, 26);
            this.lab_host.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lab_host.Name = "lab_host";
            this.lab_host.Size = new System.Drawing.Size(105, 19);
            this.lab_host.TabIndex = 16;
            this.lab_host.Text = "服务器IP：";
            // 
            // lab_project
            // 
            this.lab_project.AutoSize = true;
            this.lab_project.Location = new System.Drawing.Point(135, 167);
            this.lab_project.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lab_project.Name = "lab_project";
            this.lab_project.Size = new System.Drawing.Size(66, 19);
            this.lab_project.TabIndex = 18;
            this.lab_project.Text = "项目：";
            // 
            // cmb_project
            // 
            this.cmb_project.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_project.FormattingEnabled = true;
            this.cmb_project.Location = new System.Drawing.Point(228, 163);
            this.cmb_project.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cmb_project.Name = "cmb_project";
            this.cmb_project.Size = new System.Drawing.Size(150, 27);
            this.cmb_project.TabIndex = 19;
            this.cmb_project.SelectedIndexChanged += new System.EventHandler(this.cmb_project_SelectedIndexChanged);
            // 
            // cmb_task
            // 
            this.cmb_task.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_task.FormattingEnabled = true;
            this.cmb_task.Location = new System.Drawing.Point(228, 211);
            this.cmb_task.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cmb_task.Name = "cmb_task";
            this.cmb_task.Size = new System.Drawing.Size(150, 27);
            this.cmb_task.TabIndex = 21;
            this.cmb_task.SelectedIndexChanged += new System.EventHandler(this.cmb_task_SelectedIndexChanged);
            // 
            // lab_Task
            // 
            this.lab_Task.AutoSize = true;
            this.lab_Task.Location = new System.Drawing.Point(135, 215);
            this.lab_Task.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lab_Task.Name = "lab_Task";
            this.lab_Task.Size = new System.Drawing.Size(66, 19);
            this.lab_Task.TabIndex = 20;
            this.lab_Task.Text = "任务：";
            // 
            // cmb_Cyc
            // 
            this.cmb_Cyc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_Cyc.FormattingEnabled = true;
            this.cmb_Cyc.Location = new System.Drawing.Point(228, 261);
            this.cmb_Cyc.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cmb_Cyc.Name = "cmb_Cyc";
            this.cmb_Cyc.Size = new System.Drawing.Size(150, 27);
            this.cmb_Cyc.TabIndex = 23;
            this.cmb_Cyc.SelectedIndexChanged += new System.EventHandler(this.cmb_Cyc_SelectedIndexChanged);
            // 
            // lab_Cyc
            // 
            this.lab_Cyc.AutoSize = true;
            this.lab_Cyc.Location = new System.Drawing.Point(135, 265);
            this.lab_Cyc.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lab_Cyc.Name = "lab_Cyc";
            this.lab_Cyc.Size = new System.Drawing.Size(66, 19);
            this.lab_Cyc.TabIndex = 22;
            this.lab_Cyc.Text = "周期：";
            // 
            // txt_liushuihao
            // 
            this.txt_liushuihao.Location = new System.Drawing.Point(228, 114);
            this.txt_liushuihao.Margin = new System.Windows.Forms.Padding(5);
            this.txt_liushuihao.Name = "txt_liushuihao";
            this.txt_liushuihao.Size = new System.Drawing.Size(164, 29);
            this.txt_liushuihao.TabIndex = 24;
            this.txt_liushuihao.TextChanged += new System.EventHandler(this.txt_liushuihao_TextChanged);
            // 
            // lab_liushuihao
            // 
            this.lab_liushuihao.AutoSize = true;
            this.lab_liushuihao.Location = new System.Drawing.Point(115, 120);
            this.lab_liushuihao.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lab_liushuihao.Name = "lab_liushuihao";
            this.lab_liushuihao.Size = new System.Drawing.Size(85, 19);
            this.lab_liushuihao.TabIndex = 25;
            this.lab_liushuihao.Text = "流水号：";
            // 
            // ckb_Store
            // 
            this.ckb_Store.AutoSize = true;
            this.ckb_Store.Checked = true;
            this.ckb_Store.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckb_Store.Location = new System.Drawing.Point(180, 314);
            this.ckb_Store.Margin = new System.Windows.Forms.Padding(5);
            this.ckb_Store.Name = "ckb_Store";
            this.ckb_Store.Size = new System.Drawing.Size(142, 23);
            this.ckb_Store.TabIndex = 26;
            this.ckb_Store.Text = "记住我的设置";
            this.ckb_Store.UseVisualStyleBackColor = true;
            this.ckb_Store.CheckedChanged += new System.EventHandler(this.ckb_Store_CheckedChanged);
            // 
            // btn_Upload
            // 
            this.btn_Upload.Location = new System.Drawing.Point(190, 360);
            this.btn_Upload.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btn_Upload.Name = "btn_Upload";
            this.btn_Upload.Size = new System.Drawing.Size(164, 34);
            this.btn_Upload.TabIndex = 27;
            this.btn_Upload.Text = "上传";
            this.btn_Upload.UseVisualStyleBackColor = true;
            this.btn_Upload.Click += new System.EventHandler(this.btn_Upload_Click);
            // 
            // Frm_UpLoad
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 19F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(525, 428);
            this.Controls.Add(this.btn_Upload);
            this.Controls.Add(this.ckb_Store);
            this.Controls.Add(this.txt_liushuihao);
            this.Controls.Add(this.lab_liushuihao);
            this.Controls.Add(this.cmb_Cyc);
            this.Controls.Add(this.lab_Cyc);
            this.Controls.Add(this.cmb_task);
            this.Controls.Add(this.lab_Task);
            this.Controls.Add(this.cmb_project);
            this.Controls.Add(this.lab_project);
            this.Controls.Add(this.txt_Port);
            this.Controls.Add(this.txt_Ip);
            this.Controls.Add(this.lab_port);
            this.Controls.Add(this.lab_host);
            this.Font = new System.Drawing.Font("宋体", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Frm_UpLoad";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "武汉中岩数据上传";
            this.Load += new System.EventHandler(this.Frm_UpLoad_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txt_Port;
        private System.Windows.Forms.TextBox txt_Ip;
        private System.Windows.Forms.Label lab_port;
        private System.Windows.Forms.Label lab_host;
        private System.Windows.Forms.Label lab_project;
        private System.Windows.Forms.ComboBox cmb_project;
        private System.Windows.Forms.ComboBox cmb_task;
        private System.Windows.Forms.Label lab_Task;
        private System.Windows.Forms.ComboBox cmb_Cyc;
        private System.Windows.Forms.Label lab_Cyc;
        private System.Windows.Forms.TextBox txt_liushuihao;
        private System.Windows.Forms.Label lab_liushuihao;
        private System.Windows.Forms.CheckBox ckb_Store;
        private System.Windows.Forms.Button btn_Upload;
    }
}
