using System;
using System.Threading.Tasks;
using QuariLor;

namespace TsControlor.Manager
{
    /// <summary>
    /// Line command exchange with an instrument: write a command line or raw bytes, and receive
    /// the answer lines (or raw bytes) through a callback.
    /// </summary>
    public interface ICmdSendAndReceiver
    {
        CommonExecuteResult WriteLine(string inputCmd, bool isTsCmd = true);

        CommonExecuteResult Write(byte[] bytes);

        void SetCmdStringReceiveCallBack(Action<string> cmdStringReceiveCallBack, bool shutDownReceiveIfCallBackNull = false);

        void SetBytesReceiveCallBack(Func<byte[], int, Task> doAfterBytesReceive);

        bool IsClosed { get; }

        /// <summary>Average time between a command and its answer (ms).</summary>
        double AvgResponseInv { get; }

        void Close();
    }

    /// <summary>
    /// Decides whether a received line is an answer to an instrument command (true) or something
    /// the link itself handles, such as an instrument's own notices.
    /// </summary>
    public interface ICmdFilter
    {
        bool IsTsCmd(string cmd);
    }

    /// <summary>A link that can connect again by itself after it failed to open.</summary>
    public interface ICanReConnectTp
    {
        void StartConnect(bool isWaitConnected);
    }
}
