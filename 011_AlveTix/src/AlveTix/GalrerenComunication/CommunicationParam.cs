/*
 * Holds one set of connection settings that covers every transport: serial port, TCP client, TCP
 * server, Bluetooth and CAN. Its defaults are COM1 at 9600 baud with 8 data bits, one stop bit and
 * no parity, and loopback addresses for TCP. IsSaveAs first compares the connection methods. It
 * then compares only the fields that the shared method uses, so values of the other transports do
 * not affect the result. IsDefference is the negation of IsSaveAs.
 */
using AlveTix.GalrerenComunication.Interface;

namespace AlveTix.GalrerenComunication
{
    public class CommunicationParam : IComParam, ITcpParam, IBluetoothParam, ICANParam
    {
        #region 属性


        public string Name { get; set; } = string.Empty;
        public string COM { get; set; } = "COM1";
        public ConnectMethod Connect_METHOD { get; set; } = ConnectMethod.COM;
        public int BaudRate { get; set; } = 9600;
        public int DataBits { get; set; } = 8;
        public StopBits StopBits { get; set; } = StopBits.One;
        public Parity Parity { get; set; } = Parity.None;
        public int Localport { get; set; } = 0;
        public string LocalIP { get; set; } = "127.0.0.1";
        public bool TimeRefresh { get; set; } = true;
        public string RemoteIP { get; set; } = "127.0.0.1";
        public int RemotePort { get; set; } = 0;
        public string BluetoothDeviceName { get; set; } = string.Empty;
        public string BluetoothAddress { get; set; } = string.Empty;
        public virtual int ReceiveCANId { get; set; }
        public virtual int SendCANId { get; set; }
        public virtual CANChannel CANChannel { get; set; }
        #endregion

        /// <summary>
        /// A null param throws NullReferenceException when Connect_METHOD is read. Example: two COM
        /// settings that differ only in RemoteIP or BluetoothAddress compare equal, because the COM
        /// branch checks only port name, baud rate, data bits, stop bits and parity. The method is
        /// virtual, so subclasses can change which fields count.
        /// </summary>
        public virtual bool IsSaveAs(CommunicationParam param)
        {
            if (Connect_METHOD != param.Connect_METHOD)
            {
                return false;
            }

            switch (param.Connect_METHOD)
            {
                case ConnectMethod.TcpClient:
                    return RemoteIP == param.RemoteIP && RemotePort == param.RemotePort;
                case ConnectMethod.COM:
                    return COM == param.COM && param.BaudRate == BaudRate && param.DataBits == DataBits && param.StopBits == StopBits && param.Parity == Parity;
                case ConnectMethod.Bluetooth:
                    return BluetoothAddress == param.BluetoothAddress;
                case ConnectMethod.TcpServer:
                    return LocalIP == param.LocalIP && Localport == param.Localport;
                case ConnectMethod.CAN:
                    return ReceiveCANId == param.ReceiveCANId && SendCANId == param.SendCANId && CANChannel == param.CANChannel;
                // Any method value without a case above returns false here. Two such settings
                // therefore never compare equal, not even an instance with itself, and
                // IsDefference reports them as different.
                default:
                    return false;
            }

        }

        /// <summary>
        /// This is true exactly when IsSaveAs is false, including when the methods differ. It goes
        /// through the virtual IsSaveAs, so overrides of that method apply here too.
        /// </summary>
        public bool IsDefference(CommunicationParam param)
        {
            return !IsSaveAs(param);
        }
    }
}
