/*
 * Defines the controller contract that both IComManager and IBluetoothManager extend. It adds
 * property-change notification, a Start call, a ready-for-connect async hook and a state to
 * ICommunicator. The state is reported both as a ReceiverState code and as a string.
 */
using QuariLor;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace AlveTix.GalrerenComunication
{
    /// <summary>
    /// ReceiverState mixes the states of several link kinds in one list. Values are assigned
    /// implicitly from 0, so inserting a member shifts every later value.
    /// </summary>
    public enum ReceiverState
    {
        Waitting, WaittingForComDevice, WaittingForBluetoothDevice, HaveConnectedServer, DisConnectedServer, ClientsOnLine, NoClientsOnLine,
        Running, Idle, ClientConnected, LostClientsOnline, Remove,
        // states of an instrument link, read by TsControlor's TSComunicationManager.SetTsState
        Stop, HaveReceive, WaitingForTsResponse, CnnNormalOnPermitTime, CnnNormalOnNotPermitTime, CnnAbnormalOnNotPermitTime,
        ReceivNormalResponeOnNotPermitTime, ReceivAbnormalResponeOnNotPermitTime
    }

    public interface ISendReceiveController : ICommunicator, INotifyPropertyChanged
    {
        /// <summary>
        /// 目前主要作用是等待蓝牙连接完成再启动连接指令
        /// </summary>
        Func<ISendReceiveController, Task> ReadyForConnetInstrEvent { get; set; }

        /// <summary>
        /// auto check com 
        /// </summary>
        /// <returns></returns>
        CommonExecuteResult Start();

        ReceiverState StateCode { get; }

        string State { get; }
    }
}
