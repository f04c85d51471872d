/*
 * Settings view for the DongGuang platform; it keeps the platform object it was created for in
 * BLL, assigned before InitializeComponent, alongside a Controller property.
 */
using AlveTix.OtherModel;
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.OperationBLL;

namespace FTcpUpLoad
{
    /// <summary>
    /// DongGuangPlatFormArgsView.xaml 的交互逻辑
    /// </summary>
    public partial class DongGuangPlatFormArgsView : UserControl, TMOS_BLL.UpLoadToPlatFrom.ISetArgsView
    {
        public SetPlatformInfoBLL Controller { get; set; }

        public DongGuangPlatForm BLL { get; set; }
        public DongGuangPlatFormArgsView(DongGuangPlatForm bLL)
        {
            BLL = bLL;
            InitializeComponent();
        }
    }
}
