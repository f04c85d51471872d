/*
 * Wraps one communication channel behind ISendReceiveController, choosing serial port, TCP client,
 * TCP server or Bluetooth from Param.Connect_METHOD when Start is called. The inner channel's
 * connect-ready event, messages and property changes are re-raised with this wrapper as sender.
 * Until Start has created a channel, the members fall back to a stopped state, empty strings, a
 * null byte handler and a not-connected write result.
 */
using System;
using System.Threading.Tasks;
using AlveTix;
using AlveTix.GalrerenComunication;
using QuariLor;
using System.IO.Ports;
using InTheHand.Net.Sockets;
using System.ComponentModel;

namespace TsControlor.Sensor
{
    /// <summary>
    /// 基础通讯控制器
    /// </summary>
    public class BaseSendReceiveController : ISendReceiveController
    {
        #region 构造
        /// <summary>
        /// 基础通讯控制器
        /// </summary>
        public BaseSendReceiveController(CommunicationParam param, BluetoothDeviceInfo bluetoothDeviceInfo)
        {
            Param = param;
            BluetoothDeviceInfo = bluetoothDeviceInfo;
        }
        #endregion

        /// <summary>
        /// The active channel. It is null until Start succeeds, except that the serial branch sets
        /// it before starting, and Stop does not clear it.
        /// </summary>
        protected ISendReceiveController comm { get; private set; }

        #region get
        public ReceiverState StateCode => comm == null ? ReceiverState.Stop : comm.StateCode;
        public string State => comm == null ? string.Empty : comm.State;

        public Action<string, ICommunicator, bool> MsgBroadCast { get; set; }

        /// <summary>
        /// Passes through to the inner channel. A value set before Start is dropped, and one set
        /// after Start replaces the forwarder installed there.
        /// </summary>
        public Func<IDataReceiver, byte[], int, Task> NewBytesReceive
        {
            get => comm == null ? null : comm.NewBytesReceive;
            set
            {
                if (comm != null)
                {
                    comm.NewBytesReceive = value;
                }
            }
        }

        public bool IsUseIOThread
        {
            get => comm == null ? false : comm.IsUseIOThread;
            set
            {
                if (comm != null)
                {
                    comm.IsUseIOThread = value;
                }
            }
        }

        public string InterfaceInfo => comm == null ? string.Empty : comm.InterfaceInfo;

        /// <summary>
        /// A single shared result returned by every WriteBytes call made before a channel exists.
        /// </summary>
        private static CommonExecuteResult FailResult = new CommonExecuteResult(new Exception(FormatHelper.GetWord("NotConnectYet")));

        CommunicationParam Param;
        BluetoothDeviceInfo BluetoothDeviceInfo;
        #endregion

        #region 函数

        /// <summary>
        /// js 设置端口
        /// </summary>
        public Func<ISendReceiveController, Task> ReadyForConnetInstrEvent { get; set; }


        /// <summary>
        /// 开始接收
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult Start()
        {
            CommonExecuteResult res = new CommonExecuteResult();
            // Parity and stop bits are mapped by enum name. A name that the System.IO.Ports enum
            // lacks leaves its default value of 0.
            if (Param.Connect_METHOD == ConnectMethod.COM)
            {
                System.IO.Ports.Parity parity;
                Enum.TryParse<System.IO.Ports.Parity>(Param.Parity.ToString(), out parity);

                System.IO.Ports.StopBits stopBits;
                Enum.TryParse<System.IO.Ports.StopBits>(Param.StopBits.ToString(), out stopBits);
                var pcom = new ComManager(Param.COM, Param.BaudRate, parity, Param.DataBits, stopBits);
                // Each transport's ready event is bridged to this wrapper's own, passing this
                // instead of the transport, and it completes at once when no handler is set.
                // Messages are bridged the same way.
                pcom.ReadyForConnetInstrEvent = async _ =>
                {
                    await (ReadyForConnetInstrEvent?.Invoke(this) ?? Task.CompletedTask);
                };
                pcom.MsgBroadCast = (s, c, b) =>
                {
                    MsgBroadCast?.Invoke(s, this, b);
                };
                // Here the channel is stored before Start, so after a failed serial start, comm is
                // the stopped port and StateCode reports it.
                comm = pcom;
                res = pcom.Start();
                if (!res.IsSuccess)
                {
                    pcom.Stop();
                    return res;
                }
            }
            else if (Param.Connect_METHOD == ConnectMethod.TcpClient)
            {
                TcpSocket.Client.VELVIVIKTcpClient client = new TcpSocket.Client.VELVIVIKTcpClient(Param.RemoteIP, Param.RemotePort, Param.TimeRefresh);

                client.ReadyForConnetInstrEvent = async _ =>
                {
                    await (ReadyForConnetInstrEvent?.Invoke(this) ?? Task.CompletedTask);
                };
                client.MsgBroadCast = (s, c, b) =>
                {
                    MsgBroadCast?.Invoke(s, this, b);
                };
                res = client.Start();
                if (!res.IsSuccess)
                {
                    client.Stop();
                    return res;
                }
                comm = client;
            }
            else if (Param.Connect_METHOD == ConnectMethod.TcpServer)
            {
                TcpSocket.Server.VELVIVIKServer server = new TcpSocket.Server.VELVIVIKServer(Param.LocalIP, Param.Localport, Param.TimeRefresh);

                server.ReadyForConnetInstrEvent = async _ =>
                {
                    await (ReadyForConnetInstrEvent?.Invoke(this) ?? Task.CompletedTask);
                };
                server.MsgBroadCast = (s, c, b) =>
                {
                    MsgBroadCast?.Invoke(s, this, b);
                };
                res = server.Start();
                if (!res.IsSuccess)
                {
                    server.Stop();
                    return res;
                }
                comm = server;
            }
            else if (Param.Connect_METHOD == ConnectMethod.Bluetooth)
            {
                var pcom = new BluetoothManager(BluetoothDeviceInfo, "0000");
                pcom.ReadyForConnetInstrEvent = async _ =>
                {
                    await (ReadyForConnetInstrEvent?.Invoke(this) ?? Task.CompletedTask);
                };
                pcom.MsgBroadCast = (s, c, b) =>
                {
                    MsgBroadCast?.Invoke(s, this, b);
                };
                res = pcom.Start();
                if (!res.IsSuccess)
                {
                    pcom.Stop();
                    return res;
                }
                comm = pcom;
            }
            // The forwarder reads NewBytesReceive, which is the inner channel's own delegate, so
            // while installed it sees itself. The self-check keeps it from calling itself without
            // end.
            Func<IDataReceiver, byte[], int, Task> forwarder = null;
            forwarder = async (sender, bytes, len) =>
            {
                var handler = NewBytesReceive;
                if (handler != null && handler != forwarder)
                {
                    await handler(this, bytes, len);
                }
            };
            this.comm.NewBytesReceive = forwarder;
            // Each Start subscribes again on the channel it has just created.
            this.comm.PropertyChanged += (b, e) =>
            {
                PropertyChanged?.Invoke(this, e);
            };
            return res;
        }

        public CommonExecuteResult WriteBytes(byte[] content, int contentLenght)
        {
            return comm == null ? FailResult : comm.WriteBytes(content, contentLenght);
        }

        /// <summary>
        /// Stops the channel but keeps it in comm, so state queries still report it.
        /// </summary>
        public void Stop()
        {
            if (comm != null)
            {
                comm.Stop();
            }
        }

        /// <summary>
        /// 属性值发生变化的时候调用
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;



        #endregion
    }
}
