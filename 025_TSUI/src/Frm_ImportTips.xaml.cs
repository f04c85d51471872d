/*
 * A confirmation dialog for importing: only the import button sets a true dialog result, and
 * closing it any other way makes ShowDialog return false.
 */
namespace TSUI
{
    using QuataLor.Async;
    using QuariLor;
    using QuariLor.TraverseNet;
    using AlveTix;
    using System.Windows;
    /// <summary>
    /// 导入提示窗口
    /// </summary>
    public partial class Frm_ImportTips : Window
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public Frm_ImportTips()
        {
            InitializeComponent();
        }

        private void btn_Import_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
