/*
 * Shows the results of a resection calculation in a grid and lets the user accept or reject them
 * through the dialog result.
 */
namespace TSUI
{
    using TsControlor.BLL;
    using System.Windows;

    using QuariLor.TraverseNet;

    /// <summary>
    /// Frm_HouJiaoResult.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_HouJiaoResult : Window
    {
        public BaseResectionBLL<BaseCsPoint> BLL { get; set; }

        /// <summary>
        /// Binds nothing, so the grid stays empty even if BLL is assigned later.
        /// </summary>
        public Frm_HouJiaoResult()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="houJiaoBLL"></param>
        public Frm_HouJiaoResult(BaseResectionBLL<BaseCsPoint> houJiaoBLL)
        {
            BLL = houJiaoBLL;
            InitializeComponent();
            // The grid is bound only here, once, so the calculation object must come through this
            // constructor.
            DG_SearchDatas.ItemsSource = BLL.ResultDates;
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btn_Cancel_Click_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
