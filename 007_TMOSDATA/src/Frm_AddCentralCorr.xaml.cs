using MyUiLibrary.CSS;
using MyUiLibrary.WPF;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TMOS_BLL.DataBrowseBLL.CenterCorrection;
using TMOS_DAL.MODEL;

namespace TMOS_DATA
{
    /// <summary>
    /// Frm_AddCentralCorr.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_AddCentralCorr : Window
    {

        /// <summary>
        /// 中心点改正的业务对象
        /// </summary>
        public CentralCorrectionBLL BLL { get; set; }


        /// <summary>
        /// 初始化<see cref="Frm_AddCentralCorr"/>类的新实例
        /// </summary>
        /// <param name="project">选择数据库</param>
        /// <param name="task">计算任务</param>
        public Frm_AddCentralCorr(TMOSProject project, TMOSTask task)
        {
            // The BLL is created before InitializeComponent, so bindings made during
            // initialization can find it; Refresh loads the data after the controls exist.
            BLL = new CentralCorrectionBLL(project, task);
            this.InitializeComponent();
            this.SetRenderMode();
            BLL.Refresh();
        }

        /// <summary>
        /// 中心改正运算界面初始化
        /// </summary>
        public Frm_AddCentralCorr()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 添加中心点改正配置事件
        /// </summary>
        /// <param name="sender">触发者</param>
        /// <param name="e">参数</param>
        private void btn_Add_Click(object sender, RoutedEventArgs e)
        {
            BLL.Add();
        }

        /// <summary>
        /// 修改中心点改正参数配置数据
        /// </summary>
        /// <param name="sender">触发者</param>
        /// <param name="e">参数</param>
        private void btn_Update_Click(object sender, RoutedEventArgs e)
        {
            BLL.Update();
        }

        /// <summary>
        /// 追加叠加量修改的事件
        /// </summary>
        /// <param name="sender">触发者</param>
        /// <param name="e">参数</param>
        private void btn_UpdateAppend_Click(object sender, RoutedEventArgs e)
        {
            // The append update recalculates through ReCal, not Update.
            BLL.ReCal();
        }

        /// <summary>
        /// 删除一条中心点改正参数配置数据
        /// </summary>
        /// <param name="sender">触发者</param>
        /// <param name="e">参数</param>
        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            BLL.Delete();
        }

        /// <summary>
        /// 初始化计算参数窗口
        /// </summary>
        /// <param name="sender">触发者</param>
        /// <param name="e">参数</param>
        private void btn_frmCalParme_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the calculation parameters for the same project and task as a modal dialog.
            new Frm.Frm_TaskCalSet(BLL.TMOSProject, BLL.Task).ShowDialog();
        }
    }
}
