/*
 * Settings view for ShenJiKengHttpUpLoadBLL implementing ISetArgsView: it stores the platform
 * object passed to its constructor in BLL before loading its XAML, and exposes a Controller
 * property that is assigned from outside.
 */
using System.Runtime.Remoting.Contexts;
using System.Security.Policy;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.UpLoadToPlatFrom;

namespace FHttpUpLoad
{
    /// <summary>
    /// ShenJiKenArgsView.xaml 的交互逻辑
    /// </summary>
    public partial class ShenJiKenArgsView : UserControl , ISetArgsView
    {
        public SetPlatformInfoBLL Controller { get; set; }
        public ShenJiKengHttpUpLoadBLL BLL { get; set; }
        public ShenJiKenArgsView(ShenJiKengHttpUpLoadBLL bll)
        {
            this.BLL = bll;
            InitializeComponent();
        }
    }
}
