using MyUiLibrary.CSS;
using MyUiLibrary.WPF;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;


namespace TMOS_DATA
{
    /// <summary>
    /// Frm_AppendContrian.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_AppendContrian : Window
    {
        /// <summary>
        /// 约束业务交互对象
        /// </summary>
        public ConstrainBLL BLL { get; set; }

        /// <summary>
        /// 创建添加约束条件的界面实例
        /// </summary>
        /// <param name="Project">数据库</param>
        /// <param name="Task">当前计算任务</param>
        public Frm_AppendContrian(TMOSProject project, TMOSTask task)
        {
            // The BLL is created before InitializeComponent, so bindings made during
            // initialization can find it.
            BLL = new ConstrainBLL(project ,task);
            this.InitializeComponent();
            this.SetRenderMode();
        }
        /// <summary>
        /// 创建添加约束条件的界面实例
        /// </summary>
        public Frm_AppendContrian()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 刷新测站-前视测点结果的约束值事件
        /// </summary>
        /// <param name="sender">触发者</param>
        /// <param name="e">参数</param>
        private void btn_refreshDisAcc_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Refresh and Update both call UpdateNetDisConstrain.
            BLL.UpdateNetDisConstrain();
        }

        /// <summary>
        /// 添加约束条件
        /// </summary>
        /// <param name="sender">触发者</param>
        /// <param name="e">参数</param>
        private void Btn_add_Click(object sender, RoutedEventArgs e)
        {
            BLL.AddNetDisConstrain();
        }

        /// <summary>
        /// 获取修改约束条件的事件
        /// </summary>
        /// <param name="sender">触发者</param>
        /// <param name="e">参数</param>
        private void btn_Update_Click(object sender, RoutedEventArgs e)
        {
            BLL.UpdateNetDisConstrain();
        }

        /// <summary>
        /// 删除约束条件的事件
        /// </summary>
        /// <param name="sender">触发者</param>
        /// <param name="e">参数</param>
        private void Btn_remove_Click(object sender, RoutedEventArgs e)
        {
            // Removes the constraint currently selected in the BLL.
            BLL.DeleteSelectNetDisConstrain();
        }

        /// <summary>
        /// 激活任务参数窗口
        /// </summary>
        /// <param name="sender">触发者</param>
        /// <param name="e">参数</param>
        private void btn_frmCalParme_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new Frm.Frm_TaskCalSet(BLL.TMOSProject, BLL.Task).ShowDialog();
        }
    }
}
