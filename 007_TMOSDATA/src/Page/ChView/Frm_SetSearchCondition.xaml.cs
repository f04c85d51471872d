/*
 * Dialog that edits search conditions through a SetSearchConditionBLL built for a project and
 * task, saving on OK and returning false on Cancel.
 */
using MyUiLibrary.WPF;
using System.Windows;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Page.ChView
{
    /// <summary>
    /// Frm_SetSearchCondition.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SetSearchCondition : Window
    {
        private SetSearchConditionBLL bLL;

        public SetSearchConditionBLL BLL { get => bLL; set => bLL = value; }

        public Frm_SetSearchCondition(TMOSProject proj, TMOSTask task)
        {
            BLL = new SetSearchConditionBLL(proj, task);
            InitializeComponent();
            WPFWindowExtend.SetRenderMode(this);
        }
        /// <summary>
        /// Leaves BLL null; it must be assigned through the property before OK, which calls Save on
        /// it.
        /// </summary>
        public Frm_SetSearchCondition()
        {
            InitializeComponent();
        }

        private void btn_Cacel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            // Saves first, so an exception from Save leaves the dialog open with no result.
            BLL.Save();
            this.DialogResult = true;
        }
    }
}
