/*
 * Settings dialog whose properties read and write TMOS_BLL.Config directly, ignoring values at or
 * below fixed lower limits.
 */
using System.Windows;
using MyUiLibrary.WPF;
namespace TMOS_DATA.Frm
{
    /// <summary>
    /// AppSetting.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_AppSetting : System.Windows.Window
    {
        public Frm_AppSetting()
        {
            InitializeComponent();
            this.SetRenderMode();
        }

        /// <summary>
        /// 最大搜索数据范围,这个数据越大,减弱性能影响
        /// </summary>
        public int MaxSearchDataCount {
            // Only values above 5000 are stored: 5000 is dropped and Config keeps its old value,
            // while 5001 is written.
            get => TMOS_BLL.Config.MaxSearchDataCount;set
            {
                if (value > 5000)
                {
                    TMOS_BLL.Config.MaxSearchDataCount = value;
                }
            }
        }
        /// <summary>
        /// 分析数据超时
        /// </summary>
        public int AjdustTimeOut { get => TMOS_BLL.Config.AjdustTimeOut;
            set
            {
                // Same pattern with a limit of 60000: 60000 is ignored, 60001 is written to
                // Config.
                if (value > 60000)
                {
                    TMOS_BLL.Config.AjdustTimeOut = value;
                }
            }
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            // The buttons only set DialogResult; Config has already been changed by the setters
            // when they were called.
            DialogResult = true;
        }
    }
}
