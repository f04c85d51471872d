/*
 * Edits one set of connection settings (serial, TCP, Bluetooth and CAN) for a CommunicationParam
 * of type T through bindable properties. Initial lists the local IPs and COM ports, then loads
 * NewInstru into the properties through SetSelection. The user edits those properties. Save uses
 * SetProperties to copy them back into NewInstru, and IsCommParmetiesChanged uses it to fill a
 * fresh object for comparison. SetSelection and SetProperties are the two directions of the same
 * field mapping, and subclasses extend both.
 */
using AlveTix;
using AlveTix.OtherModel;
using AlveTix.OtherModel.APPTool;
using AlveTix.GalrerenComunication;
using AlveTix.WPFSource;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using InTheHand.Net;
using InTheHand.Net.Sockets;
using QuariLor;
using AlveTix.OtherModel.Enums;

namespace TsControlor.BLL
{
    /// <summary>
    /// The new() constraint lets the class create blank T instances, both as the initial NewInstru
    /// and as scratch objects when checking for changes.
    /// </summary>
    public class BaseConnArgsSettingBLL<T> : MsgBroadcaster, IComSetController where T : CommunicationParam, new()
    {
        #region BaseInstrumentSettingBLL

        private string name = string.Empty;

        /// <summary>
        /// These defaults last only until SetSelection copies values in; Initial does that even for
        /// the blank T held in newInstru.
        /// </summary>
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

        private bool isRememberBluetooth = false;

        private string bluetoothAddress = string.Empty;
        private string bluetoothDeviceName = string.Empty;
        private int receiveCANId;
        private int sendCANId;
        private int cANChannel;

        public ObservableRangeCollection<string> IpList { get; } = new ObservableRangeCollection<string>();

        public ObservableRangeCollection<ComInfo> ComList { get; } = new ObservableRangeCollection<ComInfo>();

        public string Name
        {
            get { return name; }
            set
            {
                this.Set(ref name, value);
            }
        }

        public ConnectMethod ConnM
        {
            get { return connM; }
            set
            {
                this.Set(ref connM, value);
            }
        }

        public int BaudRate
        {
            get { return baudRate; }
            set
            {
                this.Set(ref baudRate, value);
            }
        }

        public Parity Parity
        {
            get { return parity; }
            set
            {
                this.Set(ref parity, value);
            }
        }

        public int DataBits
        {
            get { return dataBits; }
            set
            {
                this.Set(ref dataBits, value);
            }
        }

        public StopBits StopBits
        {
            get { return stopBits; }
            set
            {
                this.Set(ref stopBits, value);
            }
        }

        public string LocalIp
        {
            get { return localIp; }
            set
            {
                this.Set(ref localIp, value);
            }
        }

        public int LocalPort
        {
            get { return localPort; }
            set
            {
                this.Set(ref localPort, value);
            }
        }

        public string RemoteIp
        {
            get { return remoteIp; }
            set
            {
                this.Set(ref remoteIp, value);
            }
        }

        public int RemotePort
        {
            get { return remotePort; }
            set
            {
                this.Set(ref remotePort, value);
            }
        }

        public bool TimeRefresh
        {
            get { return timeRefresh; }
            set
            {
                this.Set(ref timeRefresh, value);
            }
        }

        public ComInfo Com
        {
            get { return com; }
            set
            {
                this.Set(ref com, value);
            }
        }

        /// <summary>
        /// The three CAN properties assign the field and raise the notification themselves on every
        /// set, instead of going through Set like the other properties.
        /// </summary>
        public int ReceiveCANId
        {
            get
            {
                return receiveCANId;
            }
            set
            {
                receiveCANId = value;
                risPropertyChanged(nameof(ReceiveCANId));
            }
        }

        public int SendCANId
        {
            get
            {
                return sendCANId;
            }
            set
            {
                sendCANId = value;
                risPropertyChanged(nameof(SendCANId));
            }
        }

        public int CANChannel
        {
            get
            {
                return cANChannel;
            }
            set
            {
                cANChannel = value;
                risPropertyChanged(nameof(CANChannel));
            }
        }


        public bool IsRememberBluetooth
        {
            get { return isRememberBluetooth; }
            set
            {
                Set(ref isRememberBluetooth, value);
            }
        }

        public string BluetoothAddress
        {
            get { return bluetoothAddress; }
            set
            {
                Set(ref bluetoothAddress, value);
            }
        }

        public string BluetoothDeviceName
        {
            get { return bluetoothDeviceName; }
            set
            {
                Set(ref bluetoothDeviceName, value);
            }
        }

        public List<string> Parities
        {
            get { return BaseStringToParityConverter.Parities; }
        }

        public List<string> StopBitses
        {
            get { return BaseStringToStopBitsConverter.StopBitses; }
        }

        public List<int> BaudRates
        {
            get { return ComParam.BaudRates; }
        }

        public List<int> DataBitses
        {
            get { return ComParam.DataBitses; }
        }

        /// <summary>
        /// Static members of a generic class exist once per closed type, so each T has its own
        /// list, filled once by the static constructor.
        /// </summary>
        static List<string> connMethodNames { get; } = new List<string>();

        public List<string> ConnMethodNames
        {
            get { return connMethodNames; }
        }

        public static Dictionary<ConnectMethod, string> ConnMethodNamesDescriptions { get; } = new Dictionary<ConnectMethod, string>();

        static BaseConnArgsSettingBLL()
        {
            // Fills the dictionary and the name list from the DescriptionAttribute texts on the
            // ConnectMethod members, so the view can show readable method names.
            DescriptionHelper.GetDescription<ConnectMethod, DescriptionAttribute>(ConnMethodNamesDescriptions, connMethodNames);
        }

        /// <summary>
        /// The port and IP lists must be refilled before SetSelection, because SetSelection looks
        /// up the stored COM name in ComList to choose the Com entry.
        /// </summary>
        public virtual void Initial()
        {
            IpList.Clear();
            IpList.AddRange(MulClientTcpServer.ListAllLocalIP());

            ComList.Clear();
            ComList.AddRange(GetComInfos(GetComDetail));

            SetSelection(NewInstru);
        }
        #endregion

        #region BaseConnArgsSettingBLL

        private T newInstru = new T();


        public T NewInstru
        {
            get { return newInstru; }
            set
            {
                // A null value or one equal to the current object is ignored. Otherwise the object
                // is stored and all editable properties reload from it.
                if (value != null && !value.Equals(newInstru))
                {
                    newInstru = value;
                    SetSelection(value);
                }
            }
        }

        /// <summary>
        /// Writes the edited values into the existing NewInstru object in place, so anything else
        /// holding that reference sees the change at once.
        /// </summary>
        public virtual void Save()
        {
            var ni = NewInstru;
            SetProperties(ni);
        }



        /// <summary>
        /// Fills a fresh U with the edited values and compares it to NewInstru with IsSaveAs; true
        /// means the edits differ from what is stored.
        /// </summary>
        public bool IsCommParmetiesChanged<U>() where U : CommunicationParam, new()
        {
            U newPars = new U();
            SetProperties(newPars);
            return !NewInstru.IsSaveAs(newPars);
        }

        public bool IsCommParmetiesChanged()
        {
            T newPars = new T();
            SetProperties(newPars);
            return !NewInstru.IsSaveAs(newPars);
        }

        /// <summary>
        /// Copies every field from value into the properties and also stores value in newInstru
        /// directly, without the NewInstru setter's equality check. A null value leaves everything
        /// untouched.
        /// </summary>
        protected virtual void SetSelection(T value)
        {
            if (value == null)
            {
                return;
            }
            else
            {
                Name = value.Name;
                newInstru = value;
                ConnM = value.Connect_METHOD;
                BaudRate = value.BaudRate;
                Parity = value.Parity;
                DataBits = value.DataBits;
                StopBits = value.StopBits;
                BluetoothDeviceName = value.BluetoothDeviceName;
                // A port that is set but not found in ComList clears Com.
                if (string.IsNullOrEmpty(value.COM))
                {
                    Com = null;
                }
                else
                {
                    Com = ComList.Find(c => c.Com == value.COM);
                }
                LocalIp = value.LocalIP;
                LocalPort = value.Localport;
                RemoteIp = value.RemoteIP;
                RemotePort = value.RemotePort;
                TimeRefresh = value.TimeRefresh;
                BluetoothAddress = value.BluetoothAddress;
                ReceiveCANId = value.ReceiveCANId;
                SendCANId = value.SendCANId;
                // The CAN channel is held as an int for binding and cast back to its enum in
                // SetProperties.
                CANChannel = (int)value.CANChannel;
            }
        }

        protected virtual void SetProperties(CommunicationParam newInstru)
        {
            newInstru.Connect_METHOD = ConnM;
            // With no port chosen, COM is left as it was. A fresh object from
            // IsCommParmetiesChanged then keeps its default COM, while Save keeps NewInstru's old
            // port.
            if (Com != null)
            {
                newInstru.COM = Com.Com;
            }
            newInstru.Name = Name;
            newInstru.BaudRate = BaudRate;
            newInstru.Parity = Parity;
            newInstru.DataBits = DataBits;
            newInstru.StopBits = StopBits;
            newInstru.LocalIP = LocalIp;
            newInstru.Localport = LocalPort;
            newInstru.RemoteIP = RemoteIp;
            newInstru.RemotePort = RemotePort;
            newInstru.TimeRefresh = TimeRefresh;
            newInstru.BluetoothAddress = BluetoothAddress;
            newInstru.ReceiveCANId = ReceiveCANId;
            newInstru.SendCANId = SendCANId;
            newInstru.CANChannel = (AlveTix.GalrerenComunication.Interface.CANChannel)CANChannel;
        }
        #endregion

        /// <summary>
        /// Passed to GetComInfos by Initial to ask for detailed port information; subclasses may
        /// set it to false.
        /// </summary>
        protected bool GetComDetail = true;

        /// <summary>
        /// Static, so BaseConnectionBLL can list the ports without an editor instance.
        /// </summary>
        public static IEnumerable<ComInfo> GetComInfos(bool GetComDetail)
        {
            return ComInfo.ListLocalComInfo(GetComDetail);
        }
    }
}
