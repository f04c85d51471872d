/*
 * Dialog that builds its own DataCompleteBLL for a project and task and lets the user confirm or
 * cancel its default settings. OK calls SetTask and closes with a true result, while Cancel closes
 * with false and never touches the business object.
 */
using System.Windows;
using System.Windows.Controls;
using MyUiLibrary.WPF;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.CompleteData
{
    /// <summary>
    /// Frm_CompleteDataDefaultSet.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_CompleteDataDefaultSet : Window
    {
        /// <summary>
        /// 完成数据业务类
        /// </summary>
        public DataCompleteBLL BLL { get; set; }
        /// <summary>
        /// 用于解决窗体设计器出错的无参构造
        /// </summary>
        public Frm_CompleteDataDefaultSet()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 主构造
        /// </summary>
        /// <param name="proj"></param>
        /// <param name="task"></param>
        public Frm_CompleteDataDefaultSet(TMOSProject proj, TMOSTask task)
        {
            //初始化业务逻辑类
            BLL = new DataCompleteBLL(proj, task);
            // Render mode is set after InitializeComponent, once the window's content exists.
            InitializeComponent();
            WPFWindowExtend.SetRenderMode(this);
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            // SetTask runs before DialogResult is set, so a caller that sees true knows the task
            // settings were already applied.
            this.BLL.SetTask();
            this.DialogResult = true;
        }
    }
}
