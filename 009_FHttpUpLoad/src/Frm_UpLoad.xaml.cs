/*
 * Dialog that lets the user pick a file and upload it through the PlugIn passed to the
 * constructor. The browse button fills the file-name box. OK reads that box and runs PlugIn.Upload
 * on a BackgroundWorker so the window stays responsive, then shows success or the error message in
 * a message box. Cancel closes the dialog with a false result.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using QuariLor;

using AlveTix;
using TMOS_BLL.UpLoadToPlatFrom;

namespace FHttpUpLoad
{
    /// <summary>
    /// 数据上传对话框
    /// </summary>
    public partial class Frm_UpLoad : Window
    {

        /// <summary>
        /// 业务处理类
        /// </summary>
        private PlugIn bll;

        public PlugIn BLL
        {
            get
            {
                return bll;
            }
            set
            {
                bll = value;
            }
        }
        public Frm_UpLoad(PlugIn bll)
        {
            this.BLL = bll;
            InitializeComponent();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            // The text is read here on the UI thread because the DoWork lambda runs on a worker
            // thread and must not touch the text box.
            var fileName = txt_FileName.Text;
            // Stays disabled until RunWorkerCompleted so a second click cannot start an
            // overlapping upload.
            this.btn_Ok.IsEnabled = false;
            BackgroundWorker bw = new BackgroundWorker();//委托异步线程
            bw.DoWork += (s, ee) => 
            {
                // Blocks the worker thread on the Upload task; the CommonExecuteResult it yields
                // becomes ee.Result for the completion handler, which runs back on the UI thread.
                ee.Result = this.BLL.Upload(fileName).Result;
            };
            bw.RunWorkerCompleted += (s, ee) => 
            {
                CommonExecuteResult<string> result = (CommonExecuteResult<string>)ee.Result;
                if (result.IsSuccess)
                {
                    System.Windows.MessageBox.Show("发送成功");
                }
                else
                {
                    System.Windows.MessageBox.Show("发送失败，原因：" + result.ErrorMessage);
                }
                this.btn_Ok.IsEnabled = true;
            };
            bw.RunWorkerAsync();
        }

        private void btn_fileOpen_Click(object sender, RoutedEventArgs e)
        {
            var ofd = new System.Windows.Forms.OpenFileDialog();
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                txt_FileName.Text = ofd.FileName;
            }
        }
    }
}
