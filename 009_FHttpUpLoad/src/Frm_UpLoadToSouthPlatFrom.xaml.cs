/*
 * A dialog that runs an upload through the UpLoadToSouthPlatformBLL it is given. Loading the
 * window calls Initial on that object. Open lets the user pick a .txt file and stores its path on
 * both the textbox and BLL.FileName. OK runs Send on a background thread and shows a success or
 * failure message. Cancel closes the dialog with a false result.
 */
using QuariLor;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using TMOS_BLL.UpLoadToPlatFrom;

namespace FHttpUpLoad
{
    /// <summary>
    /// Frm_UpLoadToSouthPlatFrom.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_UpLoadToSouthPlatFrom : Window
    {
        /// <summary>
        /// This is the same object passed to the constructor, so every button acts on the caller's
        /// instance and on any state set on it.
        /// </summary>
        public UpLoadToSouthPlatformBLL BLL { get; set; }
        public Frm_UpLoadToSouthPlatFrom(UpLoadToSouthPlatformBLL bLL)
        {
            BLL = bLL;

            InitializeComponent();
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled until the completion handler re-enables it, so a second
            // Send cannot start while one is running.
            btn_ok.IsEnabled = false;
            var bg = new BackgroundWorker();
            bg.DoWork += (s, ee) =>
            {
                // Send runs on a worker thread, so it must not touch the window's controls.
                ee.Result = BLL.Send();
            };
            // The worker is started from a UI event, so this handler runs back on the UI thread
            // and can show message boxes and re-enable the button.
            bg.RunWorkerCompleted += (s, ee) =>
            {
                var res = (CommonExecuteResult<string>)ee.Result;
                if (!res.IsSuccess)
                {
                    System.Windows.MessageBox.Show("上传失败，异常原因：" + res.ErrorMessage + " ");
                }
                else
                {
                    System.Windows.MessageBox.Show("上传成功！");
                }
                btn_ok.IsEnabled = true;

            };
            bg.RunWorkerAsync();
        }

        private void btn_Open_Click(object sender, RoutedEventArgs e)
        { 
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = "文本数据|*.txt";
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The chosen path goes to the BLL as well as the textbox, so Send sees the file
                // without reading the control. Cancelling the dialog leaves both unchanged.
                BLL.FileName = txt_File.Text= openFileDialog.FileName;
            }
        }

        private void TS_Loaded(object sender, RoutedEventArgs e)
        {
            BLL.Initial();
        }
    }
}
