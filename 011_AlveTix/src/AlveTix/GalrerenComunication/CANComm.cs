/*
 * Adapts a CANCommunicator to the byte-stream sender and receiver interfaces. Outgoing byte arrays
 * are split into 8-byte frames sent with SendCANId. Incoming frames whose ID equals ReceiveCANId
 * are copied into pooled buffers and passed to NewBytesReceive. The object registers as a frame
 * listener when a communicator is assigned and again on Start, where Regist ignores the duplicate,
 * and unregisters on Stop.
 */
using AlveTix.GalrerenComunication.CAN;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace AlveTix.GalrerenComunication
{
    using ReceiveFunc = Func<IDataReceiver, byte[], int, Task>;


    public class CANComm : ISendReceiveController, ICommunicator, IDataReceiver, IDataSender, INotifyPropertyChanged, ICANFrameListener
    {
        private static QuariLor.CommonExecuteResult CANNotReadyRes = new QuariLor.CommonExecuteResult(new Exception("CAN未打开"));

        private CANCommunicator cANCommunicator;
        private bool stoped = false;

        public CANComm()
        {
        }


        /// <summary>
        /// Assigning a communicator registers this object as its listener; assigning null only
        /// clears the reference.
        /// </summary>
        public CANCommunicator CANCommunicator
        {
            get
            {
                return cANCommunicator;
            }
            set
            {
                cANCommunicator = value;
                if (value != null)
                {

                    cANCommunicator.Regist(this);
                }
            }
        }
        #region ICommunicator

        /// <summary>
        /// 状态码
        /// </summary>
        public ReceiverState StateCode { get; set; }

        /// <summary>
        /// 状态描述
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// 这是一个方便调试的庸俗方法，正常的框架应用无需代理使用，统一使用事件处理和参数
        /// </summary>
        public Action<string, ICommunicator, bool> MsgBroadCast { get; set; }

        #endregion

        #region IDataReceiver
        /// <summary>
        /// 配合IO线程是否公用，公用为true，常开线程。不公用为false。待机为一百ms
        /// </summary>
        public bool IsUseIOThread { get; set; }

        public string InterfaceInfo
        {
            get
            {
                // Shows the receive ID in hex padded to at least two digits, so ID 5 gives "0x05".
                return $"0x{ReceiveCANId:x2}";
            }
        }


        public ReceiveFunc NewBytesReceive { get; set; }
        #endregion

        #region ISendReceiveController
        public Func<ISendReceiveController, Task> ReadyForConnetInstrEvent { get; set; }
        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        public int Read(byte[] buffer, int offset, int count)
        {
            // Incoming data reaches callers only through NewBytesReceive, so this always returns
            // 0.
            return 0;
        }

        public uint ReceiveCANId { get; set; }
        public uint SendCANId { get; set; }
        public QuariLor.CommonExecuteResult Start()
        {
            stoped = false;
            if (CANCommunicator != null)
            {
                CANCommunicator.Regist(this);
                // The ready event runs on a thread-pool task, so Start returns before the handler
                // finishes.
                Task.Run(() =>
                {
                    ReadyForConnetInstrEvent?.Invoke(this);
                });
            }
            return QuariLor.CommonExecuteResult.Success;
        }

        public void Stop()
        {
            // A second Stop does nothing until Start runs again.
            if (stoped)
            { return; }
            stoped = true;
            if (CANCommunicator != null)
            {
                CANCommunicator.UnRegist(this);
            }
        }
        public unsafe QuariLor.CommonExecuteResult WriteBytes(byte[] content, int contentLenght)
        {
            if (CANCommunicator == null) return CANNotReadyRes;
            int i = 0;
            // Dividing by 8d keeps the fraction so that Ceiling rounds up. For example, 20 bytes
            // gives 2.5, which rounds to 3 frames of 8, 8 and 4 bytes; a length of 0 sends nothing
            // and succeeds.
            var frameNum = Math.Ceiling(contentLenght / 8d);
            var frames = stackalloc VCI_CAN_OBJ[(int)frameNum];
            int contentIndex = 0;
            while (contentIndex < contentLenght)
            {
                // The stack slot is copied into a local struct, and that local is the one filled
                // and sent.
                var oneFrame = frames[i++];
                oneFrame.ID = SendCANId;
                int j = 0;

                for (; j < 8; j++)
                {
                    if (contentIndex < contentLenght)
                    {
                        oneFrame.Data[j] = content[contentIndex++];
                    }
                    else { break; }
                }

                if (j > 0)
                {
                    // Waits 5 ms before each frame, so 3 frames take at least 15 ms.
                    System.Threading.Thread.Sleep(5);
                    oneFrame.DataLen = (byte)j;
                    var sendRes = CANCommunicator.Send(ref oneFrame);
                    if (!sendRes.IsSuccess)
                    {
                        // Sending stops at the first failed frame; frames already sent are not
                        // undone.
                        return sendRes;
                    }
                }
            }
            return QuariLor.CommonExecuteResult.Success;
        }



        /// <summary>
        /// Runs on the communicator's dispatch under its listener lock. Empty frames and frames
        /// with other IDs are ignored.
        /// </summary>
        public void ProcessFrame(CANCommunicator can, in DataFrame frame)
        {
            if (frame.DataLenght == 0)
                return;
            if (frame.ID != this.ReceiveCANId)
                return;
            risNewBytesReceive(frame.Frame, (int)frame.DataLenght);
        }

        protected void risNewBytesReceive(byte[] buffer, int count)
        {
            byte[] resBuf;
            // The bytes are dropped when no handler is set or the pool has no buffer of the needed
            // size.
            if (NewBytesReceive != null)
                if (BufferPool.TryGet(out resBuf, count))
                {
                    // Copied into a pooled buffer that is restored once the handler's task
                    // finishes; handlers must not keep the array.
                    Array.Copy(buffer, resBuf, count);
                    var task = NewBytesReceive?.Invoke(this, resBuf, count);
                    if (task != null)
                    {
                        task.ContinueWith(_ => BufferPool.Restore(resBuf));
                    }
                    else
                    {
                        BufferPool.Restore(resBuf);
                    }
                }
        }


    }
}
