/*
 * Instrument-side manager: returns its ICommunicator, writes bytes, takes a set-only receive
 * callback, and compares channels with other instrument parameters.
 */
using AlveTix.GalrerenComunication;
using QuariLor;
using System;
using System.Threading.Tasks;
using QuataLor.Async;
using TsControlor.Model;
namespace TsControlor
{
    public interface ICommManager
    {
        ICommunicator GetCommunicator();

        QuariLor.CommonExecuteResult WriteByte(byte[] bytes);
        Func<Byte[], int, Task> OnNewBytesReceive { set; }

        bool IsUseSameTunnel(CommunicationParam baseInstrument);
    }
}
