/*
 * Keeps a bounded look-ahead of items that a subclass produces, so that readers can take them with
 * a timeout. The first GetNext call starts a worker thread. That thread calls EnqueueNext until
 * the queue holds the buffer size plus one item for each waiting reader, then sleeps on a reset
 * event. GetNext and the Terminated setter signal that event to wake the worker. A negative
 * EnqueueNext result or an exception ends the worker, which enqueues a default item and marks the
 * helper terminated.
 */
using System;
using System.Threading;
using Gardalor.Util;

namespace Gardalor
{
    public abstract class BufferHelper<T>
    {
        /// <summary>
        /// Wakes the worker. It is reset at the top of each loop pass, before the fill target is
        /// computed, so a signal raised after that point still ends the following wait.
        /// </summary>
        private readonly ManualResetEvent wh = new ManualResetEvent(false);

        public Guid SrcId;

        protected DataQueue<T> dataQueue;

        protected object objLocker = new object();

        private bool terminated;

        /// <summary>
        /// Counts readers currently blocked in GetNext; each one raises the worker's fill target by
        /// one.
        /// </summary>
        protected int bufferReadersCnt;

        /// <summary>
        /// Максимальное кол-во фреймов во внутренней очереди
        /// </summary>
        private readonly int _bufferSize;

        private ThreadWrapper _workThread;

        /// <summary>
        /// Для остановки
        /// </summary>
        public bool Terminated
        {
            get
            {
                lock (objLocker)
                {
                    return terminated;
                }
            }
            set
            {
                // Only true has an effect; assigning false leaves the flag as it is.
                if (value)
                {
                    lock (objLocker)
                    {
                        terminated = true;
                        // Wakes a sleeping worker so that it sees the flag and returns.
                        wh.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Кол-во данных в buffer
        /// </summary>
        public int Count
        {
            get
            {
                lock (objLocker)
                {
                    return dataQueue.Count;
                }
            }
        }

        protected BufferHelper(Guid srcId, int bufferSize, int queueMaxSize)
        {
            SrcId = srcId;
            _bufferSize = bufferSize;
            dataQueue = new DataQueue<T>(queueMaxSize, false, false);
        }

        public T GetNext(int waitMilliseconds)
        {
            lock (objLocker)
            {
                // The worker is created under the lock, so a single thread is started however many
                // readers arrive first.
                if (_workThread == null)
                    _workThread = ThreadWrapper.Run(WorkFunc, string.Format("BufferHelper: ChannelId={0}", SrcId),
                        ThreadUtils.ThreadMaxStackSize);
                // Once terminated, readers never wait: they drain what is left and then get
                // default(T).
                if (terminated)
                {
                    if (dataQueue.Count > 0)
                        return dataQueue.Dequeue();
                    return default(T);
                }
                Interlocked.Increment(ref bufferReadersCnt);
                wh.Set();
            }
            // Waits outside the lock so that the worker can take it and enqueue while this reader
            // blocks.
            T frame = dataQueue.Dequeue(waitMilliseconds);
            Interlocked.Decrement(ref bufferReadersCnt);
            return frame;
        }

        /// <summary>
        /// Возвращает кол-во новых фреймов
        /// </summary>
        protected abstract int EnqueueNext();

        private void WorkFunc(ThreadArgs threadArgs)
        {
            try
            {
                bool terminatedVar;
                do
                {
                    wh.Reset();
                    int newFramesCnt;
                    lock (objLocker)
                    {
                        if (terminated)
                            return;
                        // Example: buffer size 5, two waiting readers and 3 queued items give 4,
                        // so EnqueueNext is called. Five queued items with no readers give 0, and
                        // the worker sleeps for up to 30 seconds.
                        newFramesCnt = (_bufferSize + bufferReadersCnt - dataQueue.Count);
                    }
                    if (newFramesCnt < 1)
                        wh.WaitOne(30000);
                    else if (EnqueueNext() < 0)
                    {
                        lock (objLocker)
                        {
                            dataQueue.Enqueue(default(T));
                            terminated = true;
                        }
                        break;
                    }
                    lock (objLocker)
                    {
                        terminatedVar = terminated;
                    }
                } while (threadArgs.IsNotCanceled && !terminatedVar);
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "");
                lock (objLocker)
                {
                    dataQueue.Enqueue(default(T));
                    terminated = true;
                }
            }
        }
    }
}
