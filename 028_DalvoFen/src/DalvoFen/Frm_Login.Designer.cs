namespace DalvoFen
{
    partial class Frm_Login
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
            this.lab_userName = new System.Windows.Forms.Label();
            this.lab_host = new System.Windows.Forms.Label();
            this.lab_port = new System.Windows.Forms.Label();
            this.lab_Password = new System.Windows.Forms.Label();
            this.btn_longin = new System.Windows.Forms.Button();
            this.ckb_Store = new System.Windows.Forms.CheckBox();
            this.txt_Ip = new System.Windows.Forms.TextBox();
            this.txt_Port = new System.Windows.Forms.TextBox();
            this.txt_Password = new System.Windows.Forms.TextBox();
            this.txt_UserName = new System.Windows.Forms.TextBox();
            this.lab_message = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lab_userName
            // 
            this.lab_userName.AutoSize = true;
            this.lab_userName.Location = new System.Drawing.Point(105, 119);
            this.lab_userName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lab_userName.Name = "lab_userName";
            this.lab_userName.Size = new System.Drawing.Size(72, 16);
            this.lab_userName.TabIndex = 0;
            this.lab_userName.Text = "用户名：";
            // 
            // lab_host
            // 
            this.lab_host.AutoSize = true;
            this.lab_host.Location = new System.Drawing.Point(89, 24);
            this.lab_host.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lab_host.Name = "lab_host";
            this.lab_host.Size = new System.Drawing.Size(88, 16);
            this.lab_host.TabIndex = 1;
            this.lab_host.Text = "服务器IP：";
            // 
            // lab_port
            // 
            this.lab_port.AutoSize = true;
            this.lab_port.Location = new System.Drawing.Point(73, 71);
            this.lab_port.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lab_port.Name = "lab_port";
            this.lab_port.Size = new System.Drawing.Size(104, 16);
            this.lab_port.TabIndex = 2;
            this.lab_port.Text = "服务器端口：";
            // 
            // lab_Password
            // 
            this.lab_Password.AutoSize = true;
            this.lab_Password.Location = new System.Drawing.Point(121, 172);
            this.lab_Password.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lab_Password.Name = "lab_Password";
            this.lab_Password.Size = new System.Drawing.Size(56, 16);
            this.lab_Password.TabIndex = 3;
            this.lab_Password.Text = "密码：";
            // 
            // btn_longin
            // 
            this.btn_longin.Location = new System.Drawing.Point(188, 249);
            this.btn_longin.Margin = new System.Windows.Forms.Padding(4);
            this.btn_longin.Name = "btn_longin";
            this.btn_longin.Size = new System.Drawing.Size(100, 31);
            this.btn_longin.TabIndex = 4;
            this.btn_longin.Text = "登录";
            this.btn_longin.UseVisualStyleBackColor = true;
            this.btn_longin.Click += new System.EventHandler(this.btn_longin_Click);
            // 
            // ckb_Store
            // 
            this.ckb_Store.AutoSize = true;
            this.ckb_Store.Checked = true;
            this.ckb_Store.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckb_Store.Location = new System.Drawing.Point(172, 215);
            this.ckb_Store.Margin = new System.Windows.Forms.Padding(4);
            this.ckb_Store.Name = "ckb_Store";
            this.ckb_Store.Size = new System.Drawing.Size(123, 20);
            this.ckb_Store.TabIndex = 5;
            this.ckb_Store.Text = "记住我的设置";
            this.ckb_Store.UseVisualStyleBackColor = true;
            this.ckb_Store.CheckedChanged += new System.EventHandler(this.ckb_Store_CheckedChanged);
            // 
            // txt_Ip
            // 
            this.txt_Ip.Location = new System.Drawing.Point(200, 20);
            this.txt_Ip.Margin = new System.Windows.Forms.Padding(4);
            this.txt_Ip.Name = "txt_Ip";
            this.txt_Ip.Size = new System.Drawing.Size(209, 26);
            this.txt_Ip.TabIndex = 6;
            // 
            // txt_Port
            // 
            this.txt_Port.Location = new System.Drawing.Point(200, 67);
            this.txt_Port.Margin = new System.Windows.Forms.Padding(4);
            this.txt_Port.Name = "txt_Port";
            this.txt_Port.Size = new System.Drawing.Size(132, 26);
            this.txt_Port.TabIndex = 7;
            // 
            // txt_Password
            // 
            this.txt_Password.Location = new System.Drawing.Point(200, 165);
            this.txt_Password.Margin = new System.Windows.Forms.Padding(4);
            this.txt_Password.Name = "txt_Password";
            this.txt_Password.Size = new System.Drawing.Size(132, 26);
            this.txt_Password.TabIndex = 8;
            this.txt_Password.UseSystemPasswordChar = true;
            // 
            // txt_UserName
            // 
            this.txt_UserName.Location = new System.Drawing.Point(200, 115);
            this.txt_UserName.Margin = new System.Windows.Forms.Padding(4);
            this.txt_UserName.Name = "txt_UserName";
            this.txt_UserName.Size = new System.Drawing.Size(132, 26);
            this.txt_UserName.TabIndex = 9;
            // 
            // lab_message
            // 
            this.lab_message.AutoSize = true;
            this.lab_message.Location = new System.Drawing.Point(73, 281);
            this.lab_message.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lab_message.Name = "lab_message";
            this.lab_message.Size = new System.Drawing.Size(0, 16);
            this.lab_message.TabIndex = 10;
            // 
            // Frm_Login
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(467, 323);
            this.Controls.Add(this.lab_message);
            this.Controls.Add(this.txt_UserName);
            this.Controls.Add(this.txt_Password);
            this.Controls.Add(this.txt_Port);
            this.Controls.Add(this.txt_Ip);
            this.Controls.Add(this.ckb_Store);
            this.Controls.Add(this.btn_longin);
            this.Controls.Add(this.lab_Password);
            this.Controls.Add(this.lab_port);
            this.Controls.Add(this.lab_host);
            this.Controls.Add(this.lab_userName);
            this.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Frm_Login";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "登录";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Frm_Login_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label lab_userName;
        private System.Windows.Forms.Label lab_host;
        private System.Windows.Forms.Label lab_port;
        private System.Windows.Forms.Label lab_Password;
        private System.Windows.Forms.Button btn_longin;
        private System.Windows.Forms.CheckBox ckb_Store;
        private System.Windows.Forms.TextBox txt_Ip;
        private System.Windows.Forms.TextBox txt_Port;
        private System.Windows.Forms.TextBox txt_Password;
        private System.Windows.Forms.TextBox txt_UserName;
        private System.Windows.Forms.Label lab_message;
    }
}
