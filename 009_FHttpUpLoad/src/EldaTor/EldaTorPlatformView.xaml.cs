/*
 * WPF settings view for the EldaTor upload platform. It keeps the platform operator passed to its
 * constructor and exposes a Controller slot for the settings logic to fill.
 */
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.UpLoadToPlatFrom;

namespace FHttpUpLoad.EldaTor
{
    /// <summary>
    /// EldaTorPlatformView.xaml 的交互逻辑
    /// </summary>
    public partial class EldaTorPlatformView : UserControl, ISetArgsView
    {
        public SetPlatformInfoBLL Controller { get; set; }
        public BaseUpLoadPlatFormOperator BLL { get; set; }

        public EldaTorPlatformView(BaseUpLoadPlatFormOperator bLL)
        {
            BLL = bLL;
            InitializeComponent();
        }
    }
}
