/*
 * WPF settings control for the MQTT platform. The UserData passed in is the same object the
 * platform keeps in MqttUserData, so changes made to it here reach validation. Controller raises
 * PropertyChanged when it is assigned; UserData raises nothing.
 */
using MyUiLibrary.CSS;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace AlteNia.CommonMqttUpload
{
    /// <summary>
    /// CommonMqttUploadView.xaml 的交互逻辑
    /// </summary>
    public partial class CommonMqttUploadView : UserControl, ISetArgsView, INotifyPropertyChanged
    {
        #region 公共属性
        /// <summary>
        /// 绑定的控制器
        /// </summary>
        private SetPlatformInfoBLL controller;
        
        #endregion


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 控制器
        /// </summary>
        public SetPlatformInfoBLL Controller
        {
            get { return controller; }
            set { controller = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Controller))); }
        }

        public UserData UserData { get; set; }
        public CommonMqttUploadView(UserData userData)
        {
            this.UserData = userData;
            InitializeComponent();
        }
        /// <summary>
        /// Leaves UserData null.
        /// </summary>
        public CommonMqttUploadView()
        {
            InitializeComponent();
        }
    }
}
