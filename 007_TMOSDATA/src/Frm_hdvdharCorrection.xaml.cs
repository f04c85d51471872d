/*
 * A WPF window that passes its user actions to an HdVdHarCorrectBLL object, which also serves as
 * its data context. The main constructor builds that object from a project and task, subscribes to
 * its message event and then loads the XAML. Add, import, delete and point selection all call
 * through the BLL property. The parameterless constructor sets no BLL, so these handlers rely on
 * the main constructor.
 */
using MyUiLibrary;
using MyUiLibrary.WPF;
using AlveTix.OtherModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;
using TMOS_DATA.Frm;

namespace TMOS_DATA
{
    /// <summary>
    /// Frm_hdvdharCorrection.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_hdvdharCorrection : Window
    {
        /// <summary>
        /// Stored in DataContext rather than a field; the getter returns null when DataContext
        /// holds any other type.
        /// </summary>
        HdVdHarCorrectBLL BLL { get => this.DataContext as HdVdHarCorrectBLL; set => this.DataContext = value; }
        /// <summary>
        /// 加在修正窗口
        /// </summary>
        /// <param name="project"></param>
        /// <param name="task"></param>
        public Frm_hdvdharCorrection(TMOSProject project,TMOSTask task)
        {
            // Assigned before InitializeComponent, so bindings created while the XAML loads
            // already find the BLL.
            BLL = new HdVdHarCorrectBLL(project,task);
            BLL.MsgBroadCastEvent += Bll_MsgBroadCastEvent;
            InitializeComponent();
            this.SetRenderMode();
        }
        /// <summary>
        /// 为了解决窗口设计器的问题
        /// </summary>
        public Frm_hdvdharCorrection()
        {
            InitializeComponent();
        }

        private void Bll_MsgBroadCastEvent(string arg1, object arg2)
        {
            // Only the message text is shown; the second argument is ignored.
            MessageBox.Show(arg1);
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Add_Click(object sender, RoutedEventArgs e)
        {
            BLL.Add();
        }
        /// <summary>
        /// 改正数导入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Import_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Import runs only when the chosen path still names an existing file.
                if (System.IO.File.Exists(openFileDialog.FileName))
                {
                    BLL.Import(openFileDialog.FileName);
                }
               
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            BLL.Delete();
        }

        private void btn_frmCalParme_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Opens the settings window modally with this window's project and task, so this
            // handler blocks until it closes.
            Frm_TaskCalSet frm_TaskCalSet = new Frm_TaskCalSet(BLL.TMOSProject, BLL.Task);
            frm_TaskCalSet.ShowDialog();
        }

        private void txt_pointName_TextChanged(object sender, TextChangedEventArgs e)
        {
          // Exact, case-sensitive name match; if several points share the name, the first one
          // wins.
          StPoint stPoint=  BLL.StudyPoints.FirstOrDefault(t=>t.POINT_NAME==txt_pointName.Text);
            // When no point matches, the previous selection is kept unchanged.
            if (stPoint != null)
            {
                BLL.SelectStudyPoint = stPoint;
            }
        }
    }
}
