/*
 * WPF settings view for GalsaBexPlatform. It holds the platform it edits and a Controller that
 * raises PropertyChanged when replaced, so bindings pick up the new value.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.UpLoadToPlatFrom;

namespace FHttpUpLoad.GalsaBex
{
	/// <summary>
	/// GalsaBexPlatformSetting.xaml 的交互逻辑
	/// </summary>
	public partial class GalsaBexPlatformSetting : UserControl, ISetArgsView, INotifyPropertyChanged
	{
		SetPlatformInfoBLL controller;
		public SetPlatformInfoBLL Controller
		{
			get { return controller; }
			set
			{
				controller = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Controller)));
			}
		}
		public GalsaBexPlatform PlatForm { get; set; }

		public GalsaBexPlatformSetting(GalsaBexPlatform platForm)
		{
			// Assigned before InitializeComponent so the platform is already set while the XAML
			// loads.
			this.PlatForm = platForm;
			InitializeComponent();
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
