/*
 * Copies the login settings held by the shared SendBLL into the text boxes, then writes the edited
 * values back and calls Login when the button is clicked. SendBLL reports back through two events:
 * MsgBroadCastEvent shows status text in lab_message, and LogInSuccessEvent opens the
 * project-selection dialog on the same SendBLL instance.
 */
using System;
using System.Windows.Forms;
using FMOS_COM_INTERFACE;

namespace DalvoFen
{
    public partial class Frm_Login : Form
    {
        SendBLL SendBLL;
        /// <summary>
        /// InitializeComponent must run before the text boxes are filled, because it creates them.
        /// Setting ckb_Store.Checked here can raise CheckedChanged, which only writes the same
        /// Remenber value back into SendBLL.
        /// </summary>
        public Frm_Login(SendBLL SendBLL)
        {
            this.SendBLL = SendBLL;
            InitializeComponent();
            this.txt_Ip.Text = SendBLL.Host;
            this.txt_Port.Text = SendBLL.Port.ToString();
            this.txt_UserName.Text = SendBLL.UserName;
            this.txt_Password.Text = SendBLL.PassWord;
            this.ckb_Store.Checked = SendBLL.Remenber;
            this.SendBLL.MsgBroadCastEvent += SendBLL_MsgBroadCastEvent;
            this.SendBLL.LogInSuccessEvent += SendBLL_LogInSuccessEvent;
        }

        /// <summary>
        /// ShowDialog is modal, so this handler does not return until the selection dialog closes.
        /// That dialog receives this form's SendBLL, so both forms share one set of settings and
        /// events.
        /// </summary>
        private void SendBLL_LogInSuccessEvent()
        {
            new Frm_SelectProj(this.SendBLL).ShowDialog();
        }

        /// <summary>
        /// Invoke runs the label update on the thread that owns the form, whichever thread raised
        /// the event.
        /// </summary>
        private void SendBLL_MsgBroadCastEvent(string msg)
        {
            this.Invoke(new EventHandler((a, b) => 
            {
                this.lab_message.Text = msg;
            }));
        }

        /// <summary>
        /// The port is parsed first, so a bad value leaves SendBLL untouched. For example, "8080"
        /// becomes 8080, while "80a" shows the message and returns. All fields are then written
        /// before Login() so the login uses the current input.
        /// </summary>
        private void btn_longin_Click(object sender, EventArgs e)
        {
            int port;
            if (!int.TryParse(this.txt_Port.Text, out port))
            {
                MessageBox.Show("端口填写不正确");
                return;
            }
            this.SendBLL.Host = this.txt_Ip.Text;
            this.SendBLL.Port = port;
            this.SendBLL.UserName = this.txt_UserName.Text;
            this.SendBLL.PassWord = this.txt_Password.Text;
            this.SendBLL.Remenber = this.ckb_Store.Checked;
            this.SendBLL.Login();
        }

        private void ckb_Store_CheckedChanged(object sender, EventArgs e)
        {
            this.SendBLL.Remenber = this.ckb_Store.Checked;
        }

        private void Frm_Login_FormClosing(object sender, FormClosingEventArgs e)
        {

        }
    }
}
