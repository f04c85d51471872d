/*
 * Settings view for the upload platform; it keeps the platform object passed to it and a settings
 * controller assigned from outside.
 */
using System.Windows.Controls;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.UpLoadToPlatFrom;

namespace FHttpUpLoad.AllaVoPlatform
{
    /// <summary>
    /// AllavoPlatformSetting.xaml 的交互逻辑
    /// </summary>
    public partial class AllavoPlatformSetting : UserControl, ISetArgsView
    {
        public SetPlatformInfoBLL Controller { get; set; }
        public UpLoadToAllaVoPlatform BLL { get; set; }

        public AllavoPlatformSetting(UpLoadToAllaVoPlatform bLL)
        {
            // BLL is set before InitializeComponent, so it is available while the XAML content is
            // built. Controller stays null until it is assigned from outside.
            BLL = bLL;
            InitializeComponent();
        }
    }
}
