/*
 * Adapts a CANCommunicator to the byte-stream send/receive controller interface. Outgoing bytes
 * are cut into CAN frames carrying SendCANId. Incoming frames are filtered by ReceiveCANId, and
 * their payloads go to NewBytesReceive in buffers borrowed from BufferPool. Start and Stop
 * register and unregister this object as a frame listener on the communicator, and Start also
 * raises ReadyForConnetInstrEvent.
 */
using QuariLor;
using AlveTix.GalrerenComunication.CAN;
using System;
using System.Threading.Tasks;

namespace AlveTix.GalrerenComunication
{
    public class CANComm : ISendReceiveController, ICANFrameListener
    {
        private CANCommunicator cANCommunicator;
        private bool stoped = false;

        public CANCommunicator CANCommunicator
        {
            get
            {
                return cANCommunicator;
            }

            // Assigning a non-null communicator registers this object as a listener straight away,
            // without waiting for Start.
            set
            {
                cANCommunicator = value;
                if (value != null)
                {
                    cANCommunicator.Regist(this);
                }
            }
        }
        public ReceiverState StateCode { get; set; }
        public string State { get; set; }
        public Action<string, ICommunicator, bool> MsgBroadCast { get; set; }
        public Func<IDataReceiver, byte[], int, Task> NewBytesReceive { get; set; }

        public bool IsUseIOThread { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The receive id in hexadecimal with at least two digits: 26 gives "0x1a".
        /// </summary>
        public string InterfaceInfo
        {
            get
            {
                return String.Format("0x{0:x2}", ReceiveCANId);
            }
        }

        /// <summary>
        /// Always returns 0; received data arrives only through NewBytesReceive.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            return 0;
        }

        public uint ReceiveCANId { get; set; }
        public uint SendCANId { get; set; }

        /// <summary>
        /// Clears the stopped flag so a later Stop runs again. The ready event is raised on the
        /// thread pool, so Start returns before its handler runs, and the result is always success.
        /// </summary>
        public CommonExecuteResult Start()
        {
            stoped = false;
            if (CANCommunicator != null)
            {
                CANCommunicator.Regist(this);
                Task.Run(() =>
                {
                    ReadyForConnetInstrEvent?.Invoke(this);
                });
            }
            return CommonExecuteResult.Success;
        }
        public Func<ISendReceiveController, Task> ReadyForConnetInstrEvent { get; set; }
        /// <summary>
        /// Idempotent: a second call returns at once.
        /// </summary>
        public void Stop()
        {
            if (stoped)
            {
                return;
            }
            stoped = true;
            if (CANCommunicator != null)
            {
                CANCommunicator.UnRegist(this);
            }
        }
        private static CommonExecuteResult CANNotReadyRes = new CommonExecuteResult(new Exception("CAN未打开"));
        /// <summary>
        /// Splits content into frames of up to 8 bytes: 20 bytes give ceil(20/8) = 3 frames of 8, 8
        /// and 4 bytes, held in a stack array with one slot per frame. Each send waits 5 ms first,
        /// and the first failed send ends the write with its result; a length of 0 sends nothing
        /// and succeeds.
        /// </summary>
        public unsafe CommonExecuteResult WriteBytes(byte[] content, int contentLenght)
        {
            if (CANCommunicator == null)
            {
                return CANNotReadyRes;
            }
            int index = 0;
            VCI_CAN_OBJ* vCI_CAN_OBJs = stackalloc VCI_CAN_OBJ[(int)Math.Ceiling(contentLenght / 8d)];
            for (int i = 0; i < contentLenght;)
            {
                var vCI_CAN_OBJ = vCI_CAN_OBJs[index++];
                vCI_CAN_OBJ.ID = SendCANId;
                int j = 0;
                for (; j < 8; j++)
                {
                    if (i < contentLenght)
                    {
                        vCI_CAN_OBJ.Data[j] = content[i++];
                    }
                    else
                    {
                        break;
                    }
                }

                if (j > 0)
                {
                    Task.Delay(5).Wait();
                    vCI_CAN_OBJ.DataLen = (byte)j;
                    CommonExecuteResult result = CANCommunicator.Send(ref vCI_CAN_OBJ);
                    if (!result.IsSuccess)
                    {
                        return result;
                    }
                }
            }
            return CommonExecuteResult.Success;
        }

        void ICANFrameListener.ProcessFrame(CANCommunicator can, in DataFrame frame)
        {
            ProcessFrame(can, frame);
        }

        /// <summary>
        /// Frames with no data or with an id other than ReceiveCANId are ignored; only DataLenght
        /// bytes of the frame buffer are passed on.
        /// </summary>
        public void ProcessFrame(CANCommunicator can, in DataFrame frame)
        {
            if (frame.DataLenght == 0)
            {
                return;

            }
            if (frame.ID != this.ReceiveCANId)
            {
                return;            
            }
            risNewBytesReceive(frame.Frame, (int)frame.DataLenght);
            return;        
        }

        /// <summary>
        /// The payload is copied into a pooled buffer so the handler gets its own array, which can
        /// be longer than count. The buffer goes back to the pool when the handler's task finishes,
        /// or at once if the handler returned no task. When no handler is set or the pool refuses a
        /// buffer, the data is dropped.
        /// </summary>
        protected void risNewBytesReceive(byte[] buffer, int count)
        {
            byte[] bytes = null;
            if (NewBytesReceive != null)
            {
                if (BufferPool.TryGet(out bytes, count))
                {
                    Array.Copy(buffer, bytes, count);
                    var task = NewBytesReceive?.Invoke(this, bytes, count);
                    if (task != null)
                    {
                        task.ContinueWith(_ => BufferPool.Restore(bytes));
                    }
                    else
                    {
                        BufferPool.Restore(bytes);
                    }
                }
            }


            return ;
        }
    }
}
