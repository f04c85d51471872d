/*
 * Combines receiving and sending with an I/O-thread switch, an info string and a broadcast
 * callback.
 */
using System;

namespace AlveTix.GalrerenComunication
{
    public interface ICommunicator : IDataReceiver, IDataSender
    {
        bool IsUseIOThread { get; set; }

        string InterfaceInfo { get; }

        Action<string, ICommunicator, bool> MsgBroadCast { get; set; }
    }
}
