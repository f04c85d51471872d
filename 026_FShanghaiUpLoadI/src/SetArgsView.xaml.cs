/*
 * Code-behind for the upload settings control: the host assigns Controller, and the initial-data
 * button copies its Url into the upload object, awaits the initial-data upload and shows the
 * result in a message box.
 */
using AlveTix.OtherModel;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.UpLoadToPlatFrom;

namespace FShanghaiUpLoadI
{
    /// <summary>
    /// SetArgsView.xaml 的交互逻辑
    /// </summary>
    public partial class SetArgsView : UserControl, ISetArgsView, INotifyPropertyChanged
    {
        private SetPlatformInfoBLL controller;

        public SetPlatformInfoBLL Controller
        {
            get { return controller; }
            // Raises PropertyChanged so XAML bindings on Controller refresh when it is replaced.
            set { controller = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Controller")); }
        }

        public ShanghaiHttpsUploadIV BLL { get; set; }

        public Visibility IsEnableFilter { get; set; }

        public SetArgsView(ShanghaiHttpsUploadIV bll, bool isEnableFilt = false)
        {
            // Set before InitializeComponent because IsEnableFilter raises no change notification,
            // so bindings can only read it at load.
            IsEnableFilter = isEnableFilt ? Visibility.Visible : Visibility.Collapsed;
            BLL = bll;
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private async void btn_InitialData_Click(object sender, RoutedEventArgs e)
        {
            // Controller must be assigned before a click, or this line throws. The Url is copied
            // on every click, so the latest setting is always used.
            BLL.Url = Controller.Url;
            var res = await BLL.UpLoadInitialDataAsync();
            if (res.IsSuccess)
            {
                MessageBox.Show("上传成功");
            }
            else
            {
                MessageBox.Show("上传失败：" + res.ErrorMessage);
            }
        }
    }
}
