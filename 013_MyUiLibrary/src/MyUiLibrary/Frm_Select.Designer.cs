using System;
using System.Windows.Forms;

namespace MyUiLibrary
{
    public class Frm_Select : Form
    {
        // Fields
        private ListBox listBox1;
        private double selectNum;
        public double SelectNum
        {
            get { return selectNum; }
            set { selectNum = value; }
        }

        private System.ComponentModel.IContainer components = null;

        // Methods

        #region Constructors

        public Frm_Select(double min, double max, double Interval)
        {
            this.InitializeComponent();

            bool isLessMin = max % 5 == 0;

            for (double i = min; i <= max; i += Interval)
            {
                if (i != min & isLessMin)
                {
                    if (i % Interval != 0)
                    {
                        i -= (i % Interval);
                    }
                }
                this.listBox1.Items.Add(i);
            }
        }
        #endregion
        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void list_1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.listBox1.SelectedItem != null)
            {
                this.SelectNum = Convert.ToDouble(listBox1.SelectedItem);
                this.DialogResult = DialogResult.OK;
            }
        }

      
        private void Frm_Select_Load(object sender, EventArgs e)
        {
            listBox1.TopIndex = listBox1.Items.Count - 1;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 设计器
        private void InitializeComponent()
        {
            listBox1 = new System.Windows.Forms.ListBox();
            btn_Cancel = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // listBox1
            // 
            listBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            listBox1.BackColor = System.Drawing.Color.FromArgb(0, 94, 130);
            listBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            listBox1.Font = new System.Drawing.Font("幼圆", 21.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            listBox1.ForeColor = System.Drawing.Color.White;
            listBox1.FormattingEnabled = true;
            listBox1.ItemHeight = 36;
            listBox1.Location = new System.Drawing.Point(3, 2);
            listBox1.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            listBox1.Name = "listBox1";
            listBox1.Size = new System.Drawing.Size(247, 288);
            listBox1.TabIndex = 7;
            listBox1.SelectedIndexChanged += new System.EventHandler(list_1_SelectedIndexChanged);
            // 
            // btn_Cancel
            // 
            btn_Cancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            btn_Cancel.BackColor = System.Drawing.Color.IndianRed;
            btn_Cancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btn_Cancel.Font = new System.Drawing.Font("幼圆", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            btn_Cancel.ForeColor = System.Drawing.Color.White;
            btn_Cancel.Location = new System.Drawing.Point(3, 289);
            btn_Cancel.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            btn_Cancel.Name = "btn_Cancel";
            btn_Cancel.Size = new System.Drawing.Size(247, 46);
            btn_Cancel.TabIndex = 8;
            btn_Cancel.Text = "Cancel";
            btn_Cancel.UseVisualStyleBackColor = false;
            btn_Cancel.Click += new System.EventHandler(btn_Cancel_Click);
            // 
            // Frm_Select
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(18F, 36F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            ClientSize = new System.Drawing.Size(252, 338);
            Controls.Add(btn_Cancel);
            Controls.Add(listBox1);
            Font = new System.Drawing.Font("宋体", 21.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Frm_Select";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Load += new System.EventHandler(Frm_Select_Load);
            ResumeLayout(false);
        }
        private System.Windows.Forms.Button btn_Cancel;
        #endregion
    }
}
