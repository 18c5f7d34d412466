/*
 * Holds two unrelated pieces. ResolutionFormatter turns a Resolution into "W x H" text and reads
 * width and height back out of text. DataQueueBase is a thread-safe bounded queue whose storage a
 * subclass supplies through the abstract underscore members, which the public operations call with
 * SyncObj held. Producers call Enqueue, which filters, stores, may post a notification to a
 * SynchronizationContext, trims past MaxItemsSize and signals a ManualResetEvent; consumers call
 * Dequeue or DequeueAll, which return that event when the queue is empty so they can wait on it.
 * Trimming is reported per queue, per group in a static dictionary, and through two static
 * counters.
 */
using Gardalor.IpDevices.Util;
using System;
using System.Collections.Generic;
using System.Threading;

public static class ResolutionFormatter
{
    public static string FormatResolution(Resolution res)
    {
        // For example, width 1920 and height 1080 give "1920 x 1080".
        return res.Width.ToString() + " x " + res.Height.ToString();
    }

    public static Resolution ParseResolution(string part)
    {
        // Null or empty text gives a fixed 640 x 480 default; otherwise it reads the first run of
        // digits, then one word character with optional spaces around it, then a second run of
        // digits, so "1280x720" gives 1280 by 720.
        if (!string.IsNullOrEmpty(part))
        {
            var m = System.Text.RegularExpressions.Regex.Match(part, @"(?<w>\d+)\s*\w\s*(?<h>\d+)", System.Text.RegularExpressions.RegexOptions.Compiled);
            return new Resolution(int.Parse(m.Groups["w"].Value), int.Parse(m.Groups["h"].Value));
        }
        else
            return new Resolution(640, 480);
    }

    /// <summary>
    /// Reads a resolution out of a name such as "_1920x1080" or "1920 x 1080"; a text that holds
    /// no width and height gives the empty resolution (0 x 0).
    /// </summary>
    public static Resolution ParseVideoResolution(string text)
    {
        // Null is matched as empty text and so gives the empty resolution; the first match wins,
        // so "a_640x480_1920x1080" gives 640 by 480.
        var m = System.Text.RegularExpressions.Regex.Match(text ?? string.Empty, @"(?<w>\d+)\s*[xX*]\s*(?<h>\d+)");
        if (!m.Success)
            return new Resolution();
        return new Resolution(int.Parse(m.Groups["w"].Value), int.Parse(m.Groups["h"].Value));
    }
}

namespace Gardalor
{
    /// <summary>
    /// Enqueue, Dequeue, DequeueAll, Clear, MaxSize and Dispose call the underscore hooks with
    /// SyncObj held, so subclasses need no locking of their own there; CanEnqueue reads _Count
    /// without the lock.
    /// </summary>
    public abstract class DataQueueBase<T> : IQueueWriter<T>, IQueueReader<T>
    {
        /// <summary>
        /// Trim limit: Enqueue lets the count reach MaxItemsSize + 1 and then calls _Shrink.
        /// </summary>
        protected int MaxItemsSize;

        /// <summary>
        /// При достижении этого числа в очереди новые данные больше не будут сохраняться
        /// </summary>
        protected int DenyToEnqueueSize;
        protected object SyncObj = new object();
        /// <summary>
        /// Set after each accepted Enqueue and reset by Dequeue or DequeueAll when they leave the
        /// queue empty; Clear and the MaxSize setter leave it unchanged.
        /// </summary>
        readonly ManualResetEvent _wh = new ManualResetEvent(false);
        private SynchronizationContext _notifyContext;
        private SendOrPostCallback _notifyHandler;
        /// <summary>
        /// When set, a notification is posted only when the new item is the only one in the queue.
        /// </summary>
        private bool _notifyOnlyWhenEmpty;
        private bool _notifyOnlyOnce;
        private bool _notifyWithData;
        protected readonly bool NeedFullDecode;
        private volatile bool _isDisposed;

        private string _groupName;
        /// <summary>
        /// Static field of a generic class, so each closed type DataQueueBase&lt;T&gt; has its own
        /// dictionary, and the same holds for the static counters below. The GroupName setter adds
        /// entries as false, Enqueue sets them to true on overload, and nothing shown here sets
        /// them back. Access is guarded by locking the dictionary itself.
        /// </summary>
        public static Dictionary<string, bool> GroupOverloadFlags = new Dictionary<string, bool>();

        /// <summary>
        /// Set by Enqueue when trimming removed something; only ClearOverloadFlag resets it, and
        /// both happen without SyncObj.
        /// </summary>
        private bool _overload;

        private int _enqueuedCnt;
        private int _dequeuedCnt;
        private int _shrinkedCnt;

        protected abstract void _Clear();

        protected abstract bool _Shrink();

        protected abstract bool _TryEnqueue(T data);

        protected abstract int _Count { get; }

        protected abstract T _Dequeue();

        protected abstract void _Dispose();

        public int MaxSize
        {
            get { return MaxItemsSize; }
            // Lowering the limit trims at once under SyncObj, but this trim does not add to
            // ShrinkedCnt, set Overload or raise the static counters.
            set
            {
                lock (SyncObj)
                {
                    MaxItemsSize = value;
                    if (_Count > MaxItemsSize)
                        _Shrink();
                }
            }
        }

        public bool CanEnqueue
        {
            // False once the count reaches DenyToEnqueueSize; the shorter constructors set that to
            // int.MaxValue, so for them only the trim limit applies.
            get { return _Count < DenyToEnqueueSize; }
        }

        public string GroupName
        {
            get { return _groupName; }
            set
            {
                _groupName = value;
                // A null group leaves the dictionary alone, and a group that is already registered
                // keeps its current flag.
                if (_groupName != null)
                    lock (GroupOverloadFlags)
                    {
                        if (!GroupOverloadFlags.ContainsKey(_groupName))
                            GroupOverloadFlags.Add(_groupName, false);
                    }
            }
        }

        public bool Overload
        {
            get
            {
                return _overload;
            }
        }

        public void ClearOverloadFlag()
        {
            _overload = false;
        }
        
        public int EnqueuedCnt
        {
            get
            {
                lock (SyncObj)
                    return _enqueuedCnt;
            }
        }
        
        public int DequeuedCnt
        {
            get
            {
                lock (SyncObj)
                    return _dequeuedCnt;
            }
        }

        public int ShrinkedCnt
        {
            get
            {
                lock (SyncObj)
                    return _shrinkedCnt;
            }
        }
        
        public void ClearCounters()
        {
            lock (SyncObj)
            {
                _enqueuedCnt = 0;
                _dequeuedCnt = 0;
                _shrinkedCnt = 0;
            }
        }

        protected DataQueueBase(int maxItemsSize, bool needFullDecode, bool isVisualizatorQueue = false)
            : this(maxItemsSize, null, needFullDecode, isVisualizatorQueue)
        {
        }

        protected DataQueueBase(int maxItemsSize, string groupName, bool needFullDecode, bool isVisualizatorQueue = false)
            : this(maxItemsSize, int.MaxValue, groupName, needFullDecode, isVisualizatorQueue)
        {
        }

        protected DataQueueBase(int maxItemsSize, int denyToEnqueueSize, string groupName, bool needFullDecode, bool isVisualizatorQueue = false)
        {
            MaxItemsSize = maxItemsSize;
            DenyToEnqueueSize = denyToEnqueueSize;
            // Assigned through the property so that the group gets registered in
            // GroupOverloadFlags.
            GroupName = groupName;
            NeedFullDecode = needFullDecode;
        }

        public void Clear()
        {
            // After Dispose this is a no-op; it also leaves the counters and the wait handle as
            // they are.
            if (_isDisposed)
                return;

            lock (SyncObj)
                _Clear();
        }
        
        private bool _isClientServerQueue;

        /// <summary>
        /// Counts client-server queues that overloaded in the current session, at most once per
        /// queue per session.
        /// </summary>
        public static int ClientServerOverloadCounter;

        // Чтобы не увеличивать счетчик в одной сессии несколько раз
        // Если использовать DataQueueBase.ClientServerOverloadCounter = 0 - то старые очереди 
        // перелетного грача могут перестать себя учитывать и могут таким образом накопиться лишние сообщения.
        // Т.к очереди постоянно пересоздаются с начала сессии.
        private int clientServerOverloadCounterIncrementedSession = 0;

        public bool IsClientServerQueue
        {
            get { return _isClientServerQueue; }
            set { _isClientServerQueue = value; }
        }
        
        public static void ClearClientServerOverloadCounter()
        {
            // Zeroing the counter and advancing the session lets every client-server queue count
            // once more. For example, a queue that counted in session 1 holds 1; after this call
            // the session is 2, so its next overload raises the counter again.
            ClientServerOverloadCounter = 0;
            // Не так просто увеличение счетчика, но мне пока лучше ничего в голову не пришло
            System.Threading.Interlocked.Increment(ref clientServerOverloadCounterSession);
        }

        // мне лень было переименовывать
        // на самом деле это цикл, отсчитывающий сессии по очистке счетчика
        private static int clientServerOverloadCounterSession = 1;


        private bool _isAnalyserQueue;

        public static int AnalyserOverloadCounter;

        private int analyserOverloadCounterIncrementedSession = 0;

        public bool IsAnalyserQueue
        {
            get { return _isAnalyserQueue; }
            set { _isAnalyserQueue = value; }
        }
        
        public static void ClearAnalyserOverloadCounter()
        {
            // Same scheme as ClearClientServerOverloadCounter, for queues flagged IsAnalyserQueue.
            AnalyserOverloadCounter = 0;

            // Не так просто увеличение счетчика, но мне пока лучше ничего в голову не пришло
            System.Threading.Interlocked.Increment(ref analyserOverloadCounterSession);
        }

        // мне лень было переименовывать
        // на самом деле это цикл, отсчитывающий сессии по очистке счетчика
        private static int analyserOverloadCounterSession = 1;


        /// <summary>
        /// Items rejected by _FilterAllows or _TryEnqueue, or offered after Dispose, are dropped
        /// without being counted or signalled.
        /// </summary>
        public void Enqueue(T data)
        {
            bool fireOverloadCounter = false;

            lock (SyncObj)
            {
                if (_isDisposed)
                    return;
                if (_FilterAllows(data))
                {
                    if (!_TryEnqueue(data))
                        return;
                    _enqueuedCnt++;

                    // Inside this branch a count of 1 means the queue was empty before this item.
                    if ((!_notifyOnlyWhenEmpty) || (_Count == 1))
                    {
                        if (_notifyContext != null && _notifyHandler != null)
                        {
                            var o = _notifyWithData ? data : (object)null;
                            // Post hands the handler to the context and does not wait for it; the
                            // payload is the item only when withData was set.
                            _notifyContext.Post(_notifyHandler, o);

                            // A one-time subscription clears itself, so later items post nothing
                            // until SetNotifyData is called again.
                            if (_notifyOnlyOnce)
                            {
                                _notifyContext = null;
                                _notifyHandler = null;
                                _notifyOnlyOnce = false;
                            }
                        }
                    }

                    // With MaxItemsSize 10, the 11th item starts a trim; if DataQueue drops one
                    // item, ShrinkedCnt rises by 11 - 10 = 1. If _Shrink removes nothing, it
                    // returns false and Overload is left unchanged.
                    if (_Count > MaxItemsSize)
                    {
                        int startCount = _Count;

                        if (_Shrink())
                        {
                            _overload = true;
                            fireOverloadCounter = true;

                            if (_groupName != null)
                                lock (GroupOverloadFlags) GroupOverloadFlags[_groupName] = true;
                        }

                        _shrinkedCnt += startCount - _Count;
                    }

                    _wh.Set();
                }
            }

            // The static counters are raised after SyncObj is released; comparing the queue's
            // recorded session with the current one lets each queue raise each counter once per
            // session.
            if (fireOverloadCounter)
            {
                if (_isClientServerQueue && clientServerOverloadCounterIncrementedSession < clientServerOverloadCounterSession)
                {
                    Interlocked.Increment(ref ClientServerOverloadCounter);
                    clientServerOverloadCounterIncrementedSession = clientServerOverloadCounterSession;
                }
                if (_isAnalyserQueue && analyserOverloadCounterIncrementedSession < analyserOverloadCounterSession)
                {
                    Interlocked.Increment(ref AnalyserOverloadCounter);
                    analyserOverloadCounterIncrementedSession = analyserOverloadCounterSession;
                }
            }

            // Runs outside the lock, including when the filter rejected the item, but not after
            // the early returns for a disposed queue or a failed _TryEnqueue.
            AfterEnqueue();
        }

        protected virtual void AfterEnqueue()
        {
        }

        /// <summary>
        /// Subclasses can override this to add their own rules; the default only applies the
        /// DenyToEnqueueSize limit.
        /// </summary>
        protected virtual bool _FilterAllows(T data)
        {
            return CanEnqueue;
        }

        public bool IsDisposed { get { return _isDisposed; } }

        public T Dequeue()
        {
            return Dequeue(0);
        }

        /// <summary>
        /// Tries once. If the queue is empty, it waits up to the timeout on the event and tries
        /// once more, so a timeout of 0 only checks the event's current state. Another consumer can
        /// still take the item first, and then default(T) is returned.
        /// </summary>
        public T Dequeue(int millisecondTimeout)
        {
            WaitHandle waitHandle;
            var data = Dequeue(out waitHandle);
            if (waitHandle != null && waitHandle.WaitOne(millisecondTimeout))
            {
                data = Dequeue(out waitHandle);
            }

            return data;
        }

        /// <summary>
        /// An empty queue returns default(T) together with the event, while a taken item returns
        /// with a null waitHandle; callers check waitHandle to tell a stored default value from an
        /// empty queue.
        /// </summary>
        public T Dequeue(out WaitHandle waitHandle)
        {
            T result = default(T);
            waitHandle = null;

            lock (SyncObj)
            {
                if (_isDisposed)
                    return result;

                if (_Count > 0)
                {
                    result = _Dequeue();
                    _dequeuedCnt++;
                }
                else
                    waitHandle = _wh;

                // Resetting when the last item is taken keeps waiters blocked until the next
                // Enqueue sets the event.
                if (_Count == 0)
                    _wh.Reset();
            }
            return result;
        }

        public List<T> DequeueAll()
        {
            return DequeueAll(0);
        }

        public List<T> DequeueAll(int millisecondTimeout)
        {
            WaitHandle waitHandle;
            var list = DequeueAll(out waitHandle);
            if (waitHandle != null && waitHandle.WaitOne(millisecondTimeout))
            {
                list = DequeueAll(out waitHandle);
            }
            return list;
        }

        /// <summary>
        /// Returns null, not an empty list, when nothing is queued or after Dispose; otherwise it
        /// drains every item in order under one lock.
        /// </summary>
        public List<T> DequeueAll(out WaitHandle waitHandle)
        {
            List<T> result = null;
            waitHandle = null;

            lock (SyncObj)
            {
                if (_isDisposed)
                    return result;

                if (_Count > 0)
                    result = new List<T>();
                else
                    waitHandle = _wh;

                while (_Count > 0)
                {
                    result.Add(_Dequeue());
                    _dequeuedCnt++;
                }

                if (_Count == 0)
                    _wh.Reset();
            }

            return result;
        }

        public WaitHandle GetWaitHandle()
        {
            return _wh;
        }

        /// <summary>
        /// This overload leaves the previous onlyOnce and withData settings in place.
        /// </summary>
        public void SetNotifyData(SynchronizationContext context, SendOrPostCallback handler, bool onlyWhenEmpty)
        {
            lock (SyncObj)
            {
                _notifyContext = context;
                _notifyHandler = handler;
                _notifyOnlyWhenEmpty = onlyWhenEmpty;
            }
        }

        public void SetNotifyData(SynchronizationContext context, SendOrPostCallback handler, bool onlyWhenEmpty, bool onlyOnce, bool withData)
        {
            lock (SyncObj)
            {
                _notifyContext = context;
                _notifyHandler = handler;
                _notifyOnlyWhenEmpty = onlyWhenEmpty;
                _notifyOnlyOnce = onlyOnce;
                _notifyWithData = withData;
            }
        }

        public bool HasData
        {
            get
            {
                lock (SyncObj)
                {
                    return _Count > 0;
                }
            }
        }

        public int Count
        {
            get
            {
                // The disposed check comes before the lock, so a disposed queue reports 0 without
                // taking SyncObj.
                if (_isDisposed)
                    return 0;

                lock (SyncObj)
                {
                    return _Count;
                }
            }
        }

        public int Capacity
        {
            get
            {
                return MaxItemsSize;
            }
        }

        public bool IsFilledMoreThanHalf
        {
            get
            {
                // With a limit of 10, six items give true and five give false; it goes through
                // Count and so takes SyncObj.
                return Count > 0.5 * MaxItemsSize;
            }
        }

        public void Dispose()
        {
            // The disposed flag is set first, so Enqueue, Dequeue, DequeueAll, Clear and Count
            // return early afterwards. The event is closed, and then the subclass frees its
            // storage; an exception from _Dispose is logged and not rethrown.
            lock (SyncObj)
            {
                _isDisposed = true;
                _notifyHandler = null;
                _wh.Close();

                try
                {
                    _Dispose();
                }
                catch (Exception exception)
                {
                    LogHost.LogException(exception, "");
                }
            }
        }
    }
}
