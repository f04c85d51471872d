/*
 * Settings view for the IoT platform. It holds the platform object it was created with, so the
 * view edits that instance's Args.
 */
using QuariLor;
using System.Windows.Controls;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.UpLoadToPlatFrom;

namespace FHttpUpLoad
{
    /// <summary>
    /// SouthIOTPlatformView.xaml 的交互逻辑
    /// </summary>
    public partial class SouthIOTPlatformView : UserControl,ISetArgsView
    {
        public UpLoadToSouthIotPlatForm BLL { get; set; }
        public SetPlatformInfoBLL Controller { get; set; }
        public SouthIOTPlatformView(UpLoadToSouthIotPlatForm bLL)
        {
            BLL = bLL;

            InitializeComponent();
        }

    }
}
