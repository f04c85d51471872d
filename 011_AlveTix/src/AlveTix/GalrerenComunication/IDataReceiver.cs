/*
 * Receiver whose NewBytesReceive is a settable async delegate given the receiver, a byte buffer
 * and an int; Stop ends it.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace AlveTix.GalrerenComunication
{
    public interface IDataReceiver
    {
        [Description("因为可能会有两个设备用同一个通讯通道，所以做成事件")]
        Func<IDataReceiver, byte[], int, Task> NewBytesReceive { get; set; }

        void Stop();
    }
}
