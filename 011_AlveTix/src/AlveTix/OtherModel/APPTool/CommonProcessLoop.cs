/*
 * Queues items of type T on a concurrent queue and hands each one to ProcessAction on a single
 * background thread. Because there is one consumer thread, items are processed in the order they
 * were added. AddItemToProcessQueue enqueues an item and sets a manual-reset event that wakes the
 * thread. The thread dequeues until the queue is empty, then resets the event and waits. Stop
 * marks the loop closed, drops queued items and wakes the thread so it exits. TryGetFrame lets
 * callers take items directly, in competition with the thread.
 */
using System;
using System.Threading;
using System.Collections.Concurrent;
using System.ComponentModel;

namespace AlveTix.OtherModel.APPTool
{
    public class CommonProcessLoop<T>
    {
        public bool IsClosed { get; private set; } = false;

        ManualResetEvent manual = new ManualResetEvent(false);

        Thread processThread;

        public Action<T> ProcessAction { get; set; }

        public bool IsStarted { get; private set; } = false;
        /// <summary>
        /// 开始处理队列
        /// </summary>
        public void Start(Action<T> processAction = null)
        {
            // The flag is checked again inside startLocker so that concurrent calls start only one
            // thread. After Stop, IsClosed stays true, so a restarted thread leaves its loop at
            // once; StartProcessFrameThread creates a new instance instead of restarting one.
            if (IsStarted) return;

            lock (startLocker)
            {
                if (IsStarted) return;
                IsStarted = true;
                // Passing null keeps any ProcessAction that was assigned earlier.
                if (processAction != null)
                {
                    ProcessAction = processAction;
                }
                processThread = new Thread(handleCollections);
                processThread.IsBackground = true;
                processThread.Start();
            }
        }

        object startLocker = new object();

        public int QueueCount { get => baseDataCollections.Count; }

        /// <summary>
        /// 从队列中取出一项
        /// </summary>
        /// <param name="frame"></param>
        /// <returns></returns>
        public bool TryGetFrame(out T frame)
        {
            return baseDataCollections.TryDequeue(out frame);
        }

        ConcurrentQueue<T> baseDataCollections = new ConcurrentQueue<T>();

        private void handleCollections()
        {
            while (!IsClosed)
            {
                // Blocks until an item is added. The event is reset only after the queue is found
                // empty, and set again when an item came in between the two.
                manual.WaitOne();
                if (IsClosed) return;
                T item;
                if (baseDataCollections.TryDequeue(out item))
                {
                    // ProcessAction runs on the loop thread, one item at a time, so a slow action
                    // delays every later item.
                    ProcessAction?.Invoke(item);
                }
                else
                {
                    manual.Reset();
                    if (!baseDataCollections.IsEmpty) manual.Set();
                }
            }
        }

        /// <summary>
        /// 停止对队列中帧的处理
        /// </summary>
        public void Stop()
        {
            // Queued items are discarded, not processed. The Set wakes the waiting thread so it
            // can see IsClosed and return.
            if (IsClosed) return;
            IsClosed = true;
            CleanLoop();
            lock (startLocker)
            {
                manual.Set();
                 IsStarted = false;
               
            }

        }

        /// <summary>
        /// Stop has already set IsClosed, so a later AddItemToProcessQueue returns before it
        /// reaches the disposed event.
        /// </summary>
        public virtual void Dispose()
        {
            Stop();
            if (manual != null)
            {
                manual.Dispose();
                manual = null;
            }
        }

        /// <summary>
        /// 把事件添加到处理队列
        /// </summary>
        /// <param name="item"></param>
        [Description("下载到数据响应")]
        public void AddItemToProcessQueue(T item)
        {
            // Items added after Stop are dropped without any signal to the caller.
            if (IsClosed) return;
            baseDataCollections.Enqueue(item);
            manual.Set();

        }

        public void CleanLoop()
        {
            T item;
            // Drains the queue without calling ProcessAction. It can run while the loop is active.
            while( baseDataCollections.TryDequeue(out item)){}
        }
    }
}
