/*
 * Reads a byte stream from a receiver that the subclass supplies and turns it into frames of type
 * T, using three background threads. Open gets the receiver through GetByteReceiver.
 * StartReadFrame then starts a frame loop, a byte-processing thread and a reading thread, in that
 * order. The reading thread fills readbuf under readBufLocker in reads of up to 128 bytes and
 * signals ProcessByteManualResetEvent. The processing thread copies the buffered bytes into
 * processBuf, empties readbuf and passes the copy to ProcessBytesFunc. Frames given to
 * AddFrameToBuf are queued on a CommonProcessLoop, which calls onGetFrame for each. Close clears
 * IsReading, stops the receiver and tears down the processing thread and the frame loop.
 */
using AlveTix.GalrerenComunication;
using System;
using System.Threading;
using QuariLor;

namespace AlveTix.OtherModel.APPTool
{
    public abstract partial class BaseByteReadProcessor<T>
    {
        #region 创建实例

        /// <summary>
        /// 读取数据线程
        /// </summary>
        Thread readByteThread;
        /// <summary>
        /// 通知处理线程有新数据的事件
        /// </summary>
        ManualResetEvent ProcessByteManualResetEvent { get; } = new ManualResetEvent(false);

        #endregion

        #region 数据定义

        /// <summary>
        /// 缓冲区大小
        /// </summary>
        protected const int readBuffSize = 1024 * 100;
        /// <summary>
        /// 从流数据读取器读取时候的缓冲区
        /// </summary>
        protected byte[] readbuf = new byte[readBuffSize];
        /// <summary>
        /// 缓冲区已写入的数据数量
        /// </summary>
        protected int readBufCount = 0;
        /// <summary>
        /// 缓冲区读写锁
        /// </summary>
        protected object readBufLocker = new Object();

        /// <summary>
        /// 处理数据线程
        /// </summary>
        Thread processByteThread = null;

        /// <summary>
        /// 处理数据用缓冲区
        /// </summary>
        protected byte[] processBuf = new byte[readBuffSize];

        protected Exception readException;

        protected int bytes_read = 0;

        private bool isReading = false;
        /// <summary>
        /// The processing thread sets this while ProcessBytesFunc runs. The reading thread reads it
        /// to decide whether to pause 2 ms after signalling.
        /// </summary>
        bool processingByte = false;

        /// <summary>
        /// Counts every frame passed to AddFrameToBuf, including frames dropped because no frame
        /// loop exists.
        /// </summary>
        protected long totalFrameCount { get; private set; } = 0;

        #endregion

        #region 使用委托定制数据读取方式
        /// <summary>
        /// The reading thread calls this as (buffer, offset, 128). Its return value is added to
        /// readBufCount, so it has to return the number of bytes it placed at offset.
        /// </summary>
        Func<byte[], int, int, int> ReadBytesFunc { get; set; }
        /// <summary>
        /// Receives processBuf and the count of valid bytes. The same buffer is overwritten for the
        /// next batch, so any bytes needed after the call returns must be copied out.
        /// </summary>
        protected Action<byte[], int> ProcessBytesFunc { get; set; }
        #endregion

        /// <summary>
        /// With no frame loop, for example before Open or after Close, the frame is discarded but
        /// still counted in totalFrameCount.
        /// </summary>
        protected virtual void AddFrameToBuf(T imuframe)
        {
            if (processFrameLoop != null)
            {
                processFrameLoop.AddItemToProcessQueue(imuframe);
            }
            totalFrameCount++;
        }

        /// <summary>
        /// Wires the default reader and byte processor. A subclass can replace ProcessBytesFunc
        /// because its setter is protected; ReadBytesFunc is private to this class.
        /// </summary>
        public BaseByteReadProcessor(int frequency)
        {
            ReadBytesFunc = readFromReceiver;
            ProcessBytesFunc = DefaultProcessNewBytes;
        }

        public Action<BaseByteReadProcessor<T>> ReadyForConnetInstrEvent { get; set; }

        /// <summary>
        /// 开始从设备读取数据
        /// </summary>
        public virtual CommonExecuteResult Open()
        {
            // If the subclass cannot provide a receiver, its failed result is returned unchanged
            // and no thread is started.
            var res = GetByteReceiver();
            if (!res.IsSuccess)
            {
                return res;
            }
            DataReceiver = res.Content;
            // StartReadFrame returns early when IsReading is already true. A second Open therefore
            // replaces DataReceiver but starts no new threads.
            StartReadFrame();

            ReadyForConnetInstrEvent?.Invoke(this);

            return CommonExecuteResult.Success;

        }

        /// <summary>
        /// 处理从设备读取到的字节流
        /// </summary>
        protected abstract void DefaultProcessNewBytes(byte[] readbuf, int bytes_read);

        protected abstract CommonExecuteResult<IDataReceiver> GetByteReceiver();

        /// <summary>
        /// The number of frames queued but not yet taken by the loop thread or by TryGetFrame; 0
        /// when no loop exists.
        /// </summary>
        public int FrameBufferCount
        {
            get
            {
                if (processFrameLoop != null)
                {
                    return processFrameLoop.QueueCount;
                }
                return 0;
            }
        }

        /// <summary>
        /// This dequeues from the same queue that the loop thread drains. A frame taken here is
        /// never passed to onGetFrame, and a frame the loop has handled can no longer be taken
        /// here.
        /// </summary>
        protected bool TryGetFrame(out T frame)
        {
            if (processFrameLoop != null)
            {
                return processFrameLoop.TryGetFrame(out frame);
            }
            else
            {
                frame = default(T);
                return false;
            }
        }


        CommonProcessLoop<T> processFrameLoop { get; set; }

        protected Action<BaseByteReadProcessor<T>, T> onGetFrame { get; set; }

        /// <summary>
        /// 初始化帧处理线程
        /// </summary>
        protected void StartProcessFrameThread()
        {
            // Any previous loop is stopped first, and its errors are ignored, so only one loop
            // thread is fed at a time.
            if (processFrameLoop != null)
            {
                try
                {
                    processFrameLoop.Stop();
                }
                catch { }
                finally
                {
                    processFrameLoop = null;
                }
            }
            processFrameLoop = new CommonProcessLoop<T>();
            // Each frame runs onGetFrame on the loop's own thread. The property is read per frame,
            // so a handler assigned after the start still takes effect.
            processFrameLoop.Start((frm) =>
            {
                onGetFrame?.Invoke(this, frm);
            });
        }

        public virtual void Close()
        {
            // IsReading is cleared first so that both thread loops leave at their next check.
            IsReading = false;
            if (DataReceiver != null)
            {
                DataReceiver.Stop();
            }

            // This discards any bytes the processing thread has not yet taken.
            readBufCount = 0;
            if (processByteThread != null)
            {
                // Set wakes the processing thread from WaitOne so it can see IsReading false and
                // return. The 10 ms pause gives it time to do that before Abort is called; any
                // exception from Abort is ignored.
                ProcessByteManualResetEvent.Set();
                Thread.Sleep(10);
                try
                {
                    processByteThread.Abort();
                }
                catch { }
                finally
                {
                    processByteThread = null;
                }
            }

            if (processFrameLoop != null)
            {
                try
                {
                    processFrameLoop.Stop();
                    processFrameLoop.Dispose();
                }
                catch { }
                finally
                {
                    processFrameLoop = null;
                }
            }
        }

        protected AlveTix.GalrerenComunication.IDataReceiver DataReceiver { get; set; }


        /// <summary>
        /// 初始化数据处理线程线程
        /// </summary>
        private void StartProcessBuffThread()
        {
            // Same teardown as in Close, so a restart never leaves two processing threads waiting
            // on the same event.
            if (processByteThread != null)
            {
                try
                {
                    processByteThread.Abort();
                }
                catch
                {
                }
                finally
                {
                    processByteThread = null;
                }
            }

            processByteThread = new Thread(() =>
            {
                int currentWriteCount = 0;
                while (true == IsReading)
                {
                    // Blocks until the reading thread signals new bytes, or until Close sets the
                    // event.
                    ProcessByteManualResetEvent.WaitOne();
                    if (false == IsReading)
                    {
                        return;
                    }

                    // The copy and clear happen under the lock, so the reading thread can refill
                    // readbuf from offset 0 while the copy is parsed. Example: 300 buffered bytes
                    // give currentWriteCount 300, fill processBuf[0..299] and set readBufCount to
                    // 0.
                    lock (readBufLocker)
                    {
                        currentWriteCount = readBufCount;
                        if (readBufCount > 0)
                        {
                            System.Array.Copy(readbuf, processBuf, currentWriteCount);
                            readBufCount = 0;
                        }
                    }
                    processingByte = true;
                    if (IsReading)
                    {
                        if(currentWriteCount > 0)
                        ProcessBytesFunc(processBuf, currentWriteCount);
                    }
                    processingByte = false;

                    // The event is reset only when no bytes arrived during processing. If the
                    // reading thread added bytes meanwhile, the event stays set and the loop runs
                    // again at once.
                    if (readBufCount == 0)
                    {
                        ProcessByteManualResetEvent.Reset();
                    }
                }
            });
            processByteThread.IsBackground = true;
            processByteThread.Start();
        }

        /// <summary>
        /// Both worker loops keep running only while this is true. Only this class and its
        /// subclasses can change it.
        /// </summary>
        public bool IsReading
        {
            get
            {
                return isReading;
            }
            protected set
            {
                isReading = value;
            }
        }
        
        private void StartReadByteThread()
        {
            readByteThread = new Thread(() =>
            {
                int freeCount = readBufCount;
                while (true == IsReading)
                {
                    lock (readBufLocker)
                    {
                        // The lock is held for the whole ReadBytesFunc call, so the processing
                        // thread cannot take the buffer mid-read. With more than 128 bytes free,
                        // the read appends at readBufCount; otherwise it writes from offset 0 and
                        // overwrites bytes not yet taken. Example: 102300 of 102400 bytes waiting
                        // leaves 100 free, so readBufCount becomes the size of the new read.
                        freeCount = readBuffSize - readBufCount;
                        if (freeCount > 128)
                        {
                            readBufCount += ReadBytesFunc(readbuf, readBufCount, 128);
                        }
                        else
                        {
                            readBufCount = ReadBytesFunc(readbuf, 0, 128);
                        }
                    }
                    if (false == IsReading)
                    {
                        return;
                    }

                    if (readBufCount > 0)
                    {
                        // Set returns true when it succeeds. When no processing is underway, the 2
                        // ms sleep gives the processing thread a chance to take the batch before
                        // the next read.
                        if (ProcessByteManualResetEvent.Set())
                        {
                            if (!processingByte)
                            {
                                Thread.Sleep(2);
                            }
                        }
                    }
                }
            });
            readByteThread.IsBackground = true;
            readByteThread.Start();
        }

        private void StartReadFrame()
        {
            if (IsReading)
            {
                return;
            }

            // The event is reset before reading starts, so a signal left from an earlier run does
            // not wake the processing thread.
            ProcessByteManualResetEvent.Reset();
            IsReading = true;

            // The frame loop starts first so parsed frames have a destination. The reader starts
            // last so no bytes arrive before the processing thread is waiting.
            StartProcessFrameThread();
            StartProcessBuffThread();
            StartReadByteThread();
        }

    }

}
