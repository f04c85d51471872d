/*
 * Holds the editable communication settings for one device of type T and moves them between a
 * CommunicationParam object and bindable properties. Initial fills the local IP and serial port
 * lists, then loads NewInstru into the properties through SetSelection. Assigning NewInstru later
 * reloads the properties the same way. Save and SetProperties copy the properties back into a
 * parameter object and check the fields that the chosen connection method needs. The
 * IsCommParmetiesChanged methods copy the properties into a fresh object and compare it with
 * NewInstru, so checking for edits writes nothing to NewInstru.
 */
using AlveTix;
using AlveTix.OtherModel.APPTool;
using AlveTix.GalrerenComunication;
using AlveTix.WPFSource;
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace TsControlor.BLL
{
    /// <summary>
    /// T needs a parameterless constructor because the class creates blank T objects, both as the
    /// first NewInstru and as the scratch target when checking for changes.
    /// </summary>
    public class BaseConnArgsSettingBLL<T> : AlveTix.OtherModel.MsgBroadcaster, IComSetController where T : CommunicationParam, new()
    {
        public BaseConnArgsSettingBLL()
        {

        }

        #region 字段
        private string name = string.Empty;
        private ConnectMethod connM = ConnectMethod.COM;
        private int baudRate = 9600;
        private Parity parity = Parity.None;
        private int dataBits = 8;
        private StopBits stopBits = StopBits.One;
        private string localIp;
        private int localPort;
        private string remoteIp;
        private int remotePort;
        private bool timeRefresh;
        private ComInfo com;
        private int receiveCANId;
        private int sendCANId;
        private int cANChannel;
        private bool isRememberBluetooth = false;
        private string bluetoothAddress = string.Empty;
        private string bluetoothDeviceName = string.Empty;
        #endregion

        #region 属性
        public string Name
        {
            get { return this.name; }
            set { this.Set(ref this.name, value); }
        }

        public ConnectMethod ConnM
        {
            get { return this.connM; }
            set { this.Set(ref this.connM, value); }
        }

        /// <summary>
        /// 波特率
        /// </summary>
        public int BaudRate
        {
            get { return this.baudRate; }
            set { this.Set(ref this.baudRate, value); }
        }

        /// <summary>
        /// 校验位
        /// </summary>
        public Parity Parity
        {
            get { return this.parity; }
            set { this.Set(ref this.parity, value); }
        }

        /// <summary>
        /// 数据位
        /// </summary>
        public int DataBits
        {
            get { return this.dataBits; }
            set { this.Set(ref this.dataBits, value); }
        }

        /// <summary>
        /// 停止位 One OnePointFive Two
        /// </summary>
        public StopBits StopBits
        {
            get { return this.stopBits; }
            set { this.Set(ref this.stopBits, value); }
        }

        public string LocalIp
        {
            get { return this.localIp; }
            set { this.Set(ref this.localIp, value); }
        }

        public int LocalPort
        {
            get { return this.localPort; }
            set { this.Set(ref this.localPort, value); }
        }

        public string RemoteIp
        {
            get { return this.remoteIp; }
            set { this.Set(ref this.remoteIp, value); }
        }

        public int RemotePort
        {
            get { return this.remotePort; }
            set { this.Set(ref this.remotePort, value); }
        }

        public bool TimeRefresh
        {
            get { return this.timeRefresh; }
            set { this.Set(ref this.timeRefresh, value); }
        }

        public ComInfo Com
        {
            get { return this.com; }
            set { this.Set(ref this.com, value); }
        }

        public ObservableRangeCollection<string> IpList { get; } = new ObservableRangeCollection<string>();

        public ObservableRangeCollection<ComInfo> ComList { get; } = new ObservableRangeCollection<ComInfo>();

        public int ReceiveCANId
        {
            get { return this.receiveCANId; }
            set
            {
                // The three CAN setters assign the field and raise the change notice by name on
                // every assignment, with no equality check.
                this.receiveCANId = value;
                this.risPropertyChanged("ReceiveCANId");
            }
        }

        public int SendCANId
        {
            get { return this.sendCANId; }
            set
            {
                this.sendCANId = value;
                this.risPropertyChanged("SendCANId");
            }
        }

        public int CANChannel
        {
            get { return this.cANChannel; }
            set
            {
                this.cANChannel = value;
                this.risPropertyChanged("CANChannel");
            }
        }

        public bool IsRememberBluetooth
        {
            get { return this.isRememberBluetooth; }
            set { this.Set(ref this.isRememberBluetooth, value); }
        }

        public string BluetoothAddress
        {
            get { return this.bluetoothAddress; }
            set { this.Set(ref this.bluetoothAddress, value); }
        }

        public string BluetoothDeviceName
        {
            get { return this.bluetoothDeviceName; }
            set { this.Set(ref this.bluetoothDeviceName, value); }
        }

        public List<string> Parities
        {
            get { return BaseStringToParityConverter.Parities; }
        }

        public List<string> StopBitses
        {
            get { return BaseStringToStopBitsConverter.StopBitses; }
        }

        public List<int> BaudRates { get { return ComParam.BaudRates; } }

        public List<int> DataBitses { get { return ComParam.DataBitses; } }
        #endregion

        public static Dictionary<ConnectMethod, string> ConnMethodNamesDescriptions { get; }

        /// <summary>
        /// 不管用不用蓝牙，都得显示出来
        /// </summary>
        protected bool GetComDetail = true;

        /// <summary>
        /// Starts as a blank T, so NewInstru has a value before anything is assigned. Initial then
        /// shows that object's default values. Assignments through NewInstru and SetSelection never
        /// store null.
        /// </summary>
        private T newInstru = new T();



        /// <summary>
        /// A static member of a generic class exists once per closed type. This list and
        /// ConnMethodNamesDescriptions are therefore filled once for each T by the static
        /// constructor and shared by every instance with that T.
        /// </summary>
        static List<string> connMethodNames { get; } = new List<string>();
        public List<string> ConnMethodNames { get { return connMethodNames; } }

        static BaseConnArgsSettingBLL()
        {
            ConnMethodNamesDescriptions = new Dictionary<ConnectMethod, string>();
            // Fills both collections in one call through DescriptionHelper, using the
            // ConnectMethod type and DescriptionAttribute as type arguments.
            DescriptionHelper.GetDescription<ConnectMethod, DescriptionAttribute>(ConnMethodNamesDescriptions, connMethodNames);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public virtual void Initial()
        {
            // Each list is cleared before it is refilled, so repeated calls to Initial replace the
            // entries instead of adding duplicates.
            this.IpList.Clear();
            this.IpList.AddRange(MulClientTcpServer.ListAllLocalIP());
            this.ComList.Clear();
            this.ComList.AddRange(GetComInfos(this.GetComDetail));

            // The port list must be filled before this call, because SetSelection picks Com by
            // searching ComList for the saved port name.
            SetSelection(this.NewInstru);
        }

        public T NewInstru
        {
            set
            {
                // Null, and an object equal to the current one, are ignored. Reassigning the same
                // settings therefore does not overwrite edits already made in the properties.
                if (value != null && !value.Equals(this.newInstru))
                {
                    this.newInstru = value;
                    SetSelection(value);
                }
            }
            get { return newInstru; }
        }

        /// <summary>
        /// 判断继承自 CommunicationParam 的通信设备参数是否发送了变化
        /// </summary>
        public bool IsCommParmetiesChanged<U>() where U : CommunicationParam, new()
        {
            // The fresh object receives the current property values, and the validation result of
            // SetProperties is discarded because only the comparison matters here. If no port is
            // selected, the fresh object keeps its default COM.
            U targetObj = new U();
            this.SetProperties(targetObj);
            return !this.NewInstru.IsSaveAs(targetObj);
        }

        /// <summary>
        /// 判断继承自 CommunicationParam 的通信设备参数是否发送了变化
        /// </summary>
        public bool IsCommParmetiesChanged()
        {
            T targetObj = new T();
            this.SetProperties(targetObj);
            return !this.NewInstru.IsSaveAs(targetObj);
        }

        /// <summary>
        /// Copies each field of value into the properties and stores value in newInstru directly.
        /// This bypasses the NewInstru setter, so no equality check or second SetSelection call
        /// happens.
        /// </summary>
        protected virtual void SetSelection(T value)
        {
            if (value == null)
            {
                return;
            }

            this.Name = value.Name;
            this.newInstru = value;

            this.ConnM = value.Connect_METHOD;

            this.BaudRate = value.BaudRate;
            this.Parity = value.Parity;
            this.DataBits = value.DataBits;
            this.StopBits = value.StopBits;

            this.BluetoothDeviceName = value.BluetoothDeviceName;

            if (string.IsNullOrEmpty(value.COM))
            {
                this.Com = null;
            }
            else
            {
                // When the saved port is not in the current list, Com is cleared.
                this.Com = this.ComList.Find(c => c.Com == value.COM);
            }

            this.LocalIp = value.LocalIP;
            this.LocalPort = value.Localport;

            this.RemoteIp = value.RemoteIP;
            this.RemotePort = value.RemotePort;

            this.TimeRefresh = value.TimeRefresh;
            this.BluetoothAddress = value.BluetoothAddress;

            this.ReceiveCANId = value.ReceiveCANId;
            this.SendCANId = value.SendCANId;
            // The CAN channel enum is held as an int in the property and cast back to the enum in
            // SetProperties.
            this.CANChannel = (int)value.CANChannel;
        }

        public virtual CommonExecuteResult Save()
        {
            // Save fills NewInstru itself, not a new object, and writes the fields before
            // validation runs. An error result still leaves NewInstru holding the edited values.
            T newInstru = this.NewInstru;

            return SetProperties(newInstru);
        }

        protected virtual CommonExecuteResult SetProperties(CommunicationParam newInstru)
        {
            newInstru.Connect_METHOD = this.ConnM;

            // With no port selected, the target keeps whatever COM it already had; for a COM
            // connection the check further down then returns an error.
            if (this.Com != null)
            {
                newInstru.COM = this.Com.Com;
            }

            // 名称也是
            newInstru.Name = this.Name;

            // 这三类都有的，一些基本通信参数
            newInstru.BaudRate = this.BaudRate;
            newInstru.Parity = this.Parity;
            newInstru.DataBits = this.DataBits;
            newInstru.StopBits = this.StopBits;

            newInstru.LocalIP = this.LocalIp;
            newInstru.Localport = this.LocalPort;

            newInstru.RemoteIP = this.RemoteIp;
            newInstru.RemotePort = this.RemotePort;

            newInstru.TimeRefresh = this.TimeRefresh;
            newInstru.BluetoothAddress = this.BluetoothAddress;

            newInstru.ReceiveCANId = this.ReceiveCANId;
            newInstru.SendCANId = this.SendCANId;

            newInstru.CANChannel = (AlveTix.GalrerenComunication.Interface.CANChannel)(this.CANChannel);

            // Validation runs only after all fields are copied and depends on ConnM. TcpServer
            // needs a non-empty local IP, COM needs a selected port, and other methods have no
            // check here. For example, ConnM COM with Com null returns an exception result whose
            // message is FormatHelper.GetWord with the key MustSetCOM.
            if (this.ConnM == ConnectMethod.TcpServer)
            {
                if (FormatHelper.IsNullOrEmpty(this.LocalIp))
                {
                    return new CommonExecuteResult(new Exception(FormatHelper.GetWord("MustSetIP")));
                }
            }

            if (this.ConnM == ConnectMethod.COM)
            {
                if (this.Com == null)
                {
                    return new CommonExecuteResult(new Exception(FormatHelper.GetWord("MustSetCOM")));
                }
            }

            return CommonExecuteResult.Success;
        }

        public static IEnumerable<ComInfo> GetComInfos(bool GetComDetail)
        {
            // The flag is passed straight to the port listing; Initial supplies the instance field
            // GetComDetail, which defaults to true.
            return ComInfo.ListLocalComInfo(GetComDetail);
        }
    }
}
