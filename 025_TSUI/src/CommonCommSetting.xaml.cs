/*
 * Edits an instrument's communication settings through a BaseConnArgsSettingBLL and keeps four
 * radio buttons (COM, TCP server, TCP client, Bluetooth) in step with its ConnM value. A button
 * click writes ConnM into the BLL. The BLL's ConnM change notification, the Instrument setter and
 * the Loaded handler each call updateRadioButton to check the matching button. On load the BLL is
 * initialised first, so the buttons reflect the loaded state. Confirm returns the result of the
 * BLL's Save.
 */
using AlveTix;
using AlveTix.GalrerenComunication;
using QuariLor;
using System.ComponentModel;
using System.Windows;
using TsControlor.BLL;

namespace TSUI
{
    /// <summary>
    /// 常规通讯界面。通讯参数已经任意
    /// </summary>
    public partial class CommonCommSetting : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the settings being edited; the Instrument property reads and writes its NewInstru,
        /// so both work on one parameter object.
        /// </summary>
        public BaseConnArgsSettingBLL<CommunicationParam> InstrumentSettingBLL { get; } = new BaseConnArgsSettingBLL<CommunicationParam>();
        /// <summary>
        /// 不是的话 只能输入地址 不能选择
        /// </summary>
        public bool IsEnalbeSelectBluetoothAddress { set;get; } = true;
        public CommonCommSetting()
        {
            InitializeComponent();
            this.Loaded += CommonCommSetting_Loaded;
            InstrumentSettingBLL.PropertyChanged += InstrumentSettingBLL_PropertyChanged;
        }

        /// <summary>
        /// Inverse view of IsEnalbeSelectBluetoothAddress; the setter raises PropertyChanged under
        /// the flag's name, not its own.
        /// </summary>
        public bool IsOnlyInputBluetoothAddress { get { return !IsEnalbeSelectBluetoothAddress; } set { IsEnalbeSelectBluetoothAddress = !value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnalbeSelectBluetoothAddress))); } }
        /// <summary>
        /// 绑定仪器。
        /// </summary>
        public CommunicationParam Instrument { set { InstrumentSettingBLL.NewInstru = value; updateRadioButton(); } get=>InstrumentSettingBLL.NewInstru;}

        public CommonCommSetting(CommunicationParam args)
        {
            // NewInstru is set before InitializeComponent so the parameters are already in the BLL
            // when the XAML is built and Loaded later runs Initial.
            InstrumentSettingBLL.NewInstru = args;
            InitializeComponent();
            this.Loaded += CommonCommSetting_Loaded;
            InstrumentSettingBLL.PropertyChanged += InstrumentSettingBLL_PropertyChanged;
        }
        #region event
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Only a ConnM change re-syncs the buttons; other property names are ignored.
        /// </summary>
        private void InstrumentSettingBLL_PropertyChanged(object sender, PropertyChangedEventArgs e) 
        {
            switch (e.PropertyName)
            {
                case nameof(InstrumentSettingBLL.ConnM):
                    updateRadioButton();
                    break;
            }
        }

        private void updateRadioButton()
        {
            // Any ConnM value outside these four cases leaves the currently checked button as it
            // is.
            switch (InstrumentSettingBLL.ConnM)
            {
                case ConnectMethod.COM:
                    this.btn_Com.IsChecked = true;
                    break;
                case ConnectMethod.TcpServer:
                    this.btn_TCPServer.IsChecked = true;
                    break;
                case ConnectMethod.TcpClient:
                    this.btn_TCPClient.IsChecked = true;
                    break;
                case ConnectMethod.Bluetooth:
                    this.btn_bluethood.IsChecked = true;
                    break;
            }
        }

        #endregion
        private void CommonCommSetting_Loaded(object sender, RoutedEventArgs e)
        {
            InstrumentSettingBLL.Initial();
            updateRadioButton();
        }

        private void btn_bluethood_Click(object sender, RoutedEventArgs e) { InstrumentSettingBLL.ConnM= ConnectMethod.Bluetooth; }
        

        private void btn_Com_Click(object sender, RoutedEventArgs e) { InstrumentSettingBLL.ConnM = ConnectMethod.COM; }

        private void btn_TCPServer_Click(object sender, RoutedEventArgs e) { InstrumentSettingBLL.ConnM = ConnectMethod.TcpServer; }

        private void btn_TCPClient_Click(object sender, RoutedEventArgs e) { InstrumentSettingBLL.ConnM = ConnectMethod.TcpClient; }

        public CommonExecuteResult Confirm() { return InstrumentSettingBLL.Save(); }
    }
}
