/*
 * Bluetooth link contract: a send/receive controller that also raises LinkBreakEvent, passing
 * itself to handlers.
 */
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using QuariLor;
using System;
using System.Runtime.CompilerServices;

namespace AlveTix.GalrerenComunication
{
    public interface IBluetoothManager:ISendReceiveController
    {
        event Action<IBluetoothManager> LinkBreakEvent;
    }
}
