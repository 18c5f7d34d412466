/*
 * Fetches archive frames in the background and paces their output against the clock.
 * ArchiveFramesReceiverBase starts a session and a worker thread, and its Stop and Dispose end
 * them. EventRecord stores column specs keyed by column number and reads them back with typed
 * casts. FrameThrottle turns frame timestamps into wait times. ArchiveFrameSearcher must get
 * StartSearch before QueueNextPart does anything: each queued call runs one thread-pool item that
 * waits on the parts buffer, whose handler ReceiveNextPart reads the server connection. The result
 * goes to the result queue tagged with the request id, and _currentRequestId, guarded by
 * _syncRoot, drops work from an old search.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Gardalor;
using Gardalor.Config;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Util;

// Класс для фоновых асинхронных запросов потоковых данных из архива
public abstract class ArchiveFramesReceiverBase : IDisposable
{
    public readonly FrameDistributorBase Session;
    protected readonly int Priority;
    /// <summary>
    /// StartDownload runs this on a separate thread and passes receiverParams as its argument.
    /// </summary>
    protected abstract void ArchiveDownloadFramesWorkFunc(ThreadArgs threadArgs);
    protected readonly int RetryLimit = 10;
    /// <summary>
    /// Stop writes this from another thread, and volatile makes a worker thread that reads it see
    /// the new value.
    /// </summary>
    protected volatile bool IsStopped;
    private readonly ArchiveFramesReceiverParams receiverParams;
    private bool _disposed;
    protected ArchiveFramesReceiverBase(ArchiveFramesReceiverParams receiverParams, FrameDistributorBase session, int priority)
    {
        this.receiverParams = receiverParams;            
        Priority = priority;
        Session = session;
    }

    /// <summary>
    /// Exceptions are logged here because an exception that escapes a finalizer ends the process.
    /// </summary>
    ~ArchiveFramesReceiverBase()
    {
        try
        {
            Dispose();
        }
        catch (Exception err)
        {
            LogHost.LogException(err, "Exception was thrown during finalize archive frames receiver");
        }
    }

    /// <summary>
    /// Реализация шаблона IDisposable
    /// </summary>
    public void Dispose()
    {
        // The flag turns any second call into a no-op, so an explicit Dispose followed by the
        // finalizer runs Stop once. Calling Stop directly is not guarded.
        if (_disposed) return;
        _disposed = true;
        Stop();
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Запустить поиск кадров
    /// </summary>
    public void StartDownload()
    {
        // Without a VideoLink neither the session nor the thread starts. The thread name also
        // formats VideoLink.timestmp.
        if (receiverParams.VideoLink == null) return;
        Session.Start(); // Фоновая Инициализация
        ThreadWrapper.RunWithParameter(receiverParams, new ThreadWorkFunc(ArchiveDownloadFramesWorkFunc),
            string.Format("ArchiveDownloadFramesWorkFunc: srcId={0}, reqId={1}, startLocal={2:o}",
            receiverParams.ChannelId, receiverParams.SessionId,
            receiverParams.VideoLink.timestmp.ToLocalTime()), ThreadUtils.ThreadMaxStackSize);
    }

    public virtual void Stop()
    {
        // The session is terminated before IsStopped is set.
        Session.Terminate();
        IsStopped = true;
    }
}

public class EventRecord
{
    public const int DefaultCapacity = 64;

    public Guid EventType
    {
        get { return _eventType; }
    }
    public string EventName
    {
        get { return _eventName; }
    }
    /// <summary>
    /// Getters accept col only in 0..ItemCount-1. With columns 0 and 5 set, ItemCount is 2 and
    /// GetValue(5) throws ArgumentException.
    /// </summary>
    protected Dictionary<int, ArchiveColumnSpec> dataItems = new Dictionary<int, ArchiveColumnSpec>();
    public Guid EventId;
    public Gardalor.RealTimeFrameProviding.EventSaveMode SaveMode;
    private readonly Guid _eventType;
    private readonly string _eventName;

    public EventRecord(Guid eventType, string eventName)
    {
        _eventType = eventType;
        _eventName = eventName;
    }
    public void SetItem(int col, ArchiveColumnSpec item)
    {
        // A null spec throws, and setting an existing column replaces its spec.
        if (item == null) throw new ArgumentNullException();
        if (!dataItems.ContainsKey(col))
            dataItems.Add(col, item);
        else
            dataItems[col] = item;
    }
    public void SetDataItem(int col, Gardalor.Archiving.ArchiveDbDataType type, object data, bool isIndexing, string colName,
           Gardalor.RealTimeFrameProviding.EventSaveOptions eventSaveOption, bool isOptionalForReading)
    {
        SetItem(col, new ArchiveColumnSpec(type, data, isIndexing, colName, eventSaveOption, isOptionalForReading));
    }
    public int ItemCount { get { return dataItems.Count; } }
    public string GetColumnName(int col)
    {
        // An empty record throws a plain Exception before the range check is made.
        if (dataItems.Count < 1) throw new Exception();
        if (col < 0 || col >= dataItems.Count) throw new ArgumentException();
        return dataItems[col].ColumnName;
    }
    public ArchiveColumnSpec GetDataItem(int col)
    {
        if (dataItems.Count < 1) throw new Exception();
        if (col < 0 || col >= dataItems.Count) throw new ArgumentException();
        return dataItems[col];
    }

    public object GetValue(int col)
    {
        if (dataItems.Count < 1) throw new Exception();
        if (col < 0 || col >= dataItems.Count) throw new ArgumentException();
        return dataItems[col].Data;
    }
    public bool GetBool(int col)
    {
        if (dataItems.Count < 1) throw new Exception();
        if (col < 0 || col >= dataItems.Count) throw new ArgumentException();
        // This unboxes Data, so a stored value of another type throws InvalidCastException; for
        // example, a boxed int read with GetLong.
        return (bool)dataItems[col].Data;
    }
    public int GetInt(int col)
    {
        if (dataItems.Count < 1) throw new Exception();
        if (col < 0 || col >= dataItems.Count) throw new ArgumentException();
        return (int)dataItems[col].Data;
    }
    public long GetLong(int col)
    {
        if (dataItems.Count < 1) throw new Exception();
        if (col < 0 || col >= dataItems.Count) throw new ArgumentException();
        return (long)dataItems[col].Data;
    }
    public double GetDouble(int col)
    {
        if (dataItems.Count < 1) throw new Exception();
        if (col < 0 || col >= dataItems.Count) throw new ArgumentException();
        return (double)dataItems[col].Data;
    }
    public DateTime GetDateTime(int col)
    {
        if (dataItems.Count < 1) throw new Exception();
        if (col < 0 || col >= dataItems.Count) throw new ArgumentException();
        return (DateTime)dataItems[col].Data;
    }
    public string GetString(int col)
    {
        if (dataItems.Count < 1) throw new Exception();
        if (col < 0 || col >= dataItems.Count) throw new ArgumentException();
        // A char[] is copied into a new string. Any other non-string Data yields null through the
        // as cast.
        if (dataItems[col].Data is char[])
            return new string(dataItems[col].Data as char[]);

        return dataItems[col].Data as string;
    }


    public Guid GetGuid(int col)
    {
        if (dataItems.Count < 1) throw new Exception();
        if (col < 0 || col >= dataItems.Count) throw new ArgumentException();
        return (Guid)dataItems[col].Data;
    }
    public byte[] GetBytes(int col)
    {
        if (dataItems.Count < 1) throw new Exception();
        if (col < 0 || col >= dataItems.Count) throw new ArgumentException();
        // Null and DBNull both give null. Any other non-byte[] value throws InvalidCastException.
        if (dataItems[col].Data == null || dataItems[col].Data == DBNull.Value)
            return null;
        return (byte[])dataItems[col].Data;
    }
}

public class FrameThrottle
{
    // Задержка вывода кадра при превышении скорости слишком сильно. Не больше 1000 миллисекунд
    private const int MaxDelayMs = 1000;
    private DateTime _lastRealTime;
    private DateTime _lastFrameTime;
    private bool _initialized;
    private readonly double _speed;
    private readonly bool _isForward;
    private readonly double _maxAheadMs;
    private readonly double _maxBehindMs;

    /// <summary>
    /// normalStopMs is how far output may run ahead of real time, and normalGoMs is how far it may
    /// lag. With adjustment on, a speed above 20 divides the ahead limit by 6 (1500 becomes 250),
    /// and a speed above 2 up to 20 divides it by 3 (1500 becomes 500).
    /// </summary>
    public FrameThrottle(double speed = 1, bool isForward = true, double normalStopMs = 1500,
    double normalGoMs = -800, bool enableSpeedAdjustment = true)
    {
        _speed = speed;
        _isForward = isForward;
        _maxAheadMs = normalStopMs;
        _maxBehindMs = normalGoMs;

        if (enableSpeedAdjustment)
        {
            if (_speed > 20.0)
            {
                _maxAheadMs /= 6.0;
            }
            else if (_speed > 2.0)
            { // Увеличиваем нервность на больших скоростях
                _maxAheadMs /= 3.0;
            }
        }
    }

    /// <summary>
    /// Returns milliseconds to wait before showing the frame. The first call only anchors the frame
    /// time and real time, and returns 0.
    /// </summary>
    public double GetDelay(DateTime frameTime)
    {
        if (!_initialized)
        {
            _initialized = true;
            _lastFrameTime = frameTime;
            _lastRealTime = DateTime.UtcNow;
            return 0.0;
        }
        // Frame time elapsed since the anchor, with its sign flipped for backward play so that it
        // stays positive.
        double b = _isForward ? (frameTime - _lastFrameTime).TotalMilliseconds : (_lastFrameTime - frameTime).TotalMilliseconds;
        double c = (DateTime.UtcNow - _lastRealTime).TotalMilliseconds;
        // At speed 2, a frame 3000 ms past the anchor after 1000 ms of real time gives 1500 - 1000
        // = 500, which is inside the window, so the caller waits 500 ms.
        double d = b / _speed - c;
        // Outside the window the anchor moves to this frame. Running ahead returns MaxDelayMs when
        // playing forward or _maxAheadMs when playing backward; lagging returns 0. With default
        // limits, d = 2000 forward gives 1000, and d = -1000 gives 0.
        if ((d > _maxAheadMs) || (d < _maxBehindMs))
        {
            _lastFrameTime = frameTime;
            _lastRealTime = DateTime.UtcNow;
            double e = _isForward ? MaxDelayMs : _maxAheadMs;
            d = (d > _maxAheadMs) ? e : 0;
        }
        return d;
    }
}

// Класс курьера потоковых данных из архива
public class ArchiveFrameSearcher
{
    /// <summary>
    /// Created lazily by ReceiveNextPart and disposed by ResetRequester and StopSearch.
    /// </summary>
    private ServerConnection _connection;
    private readonly Gardalor.Config.IMultiServerConfigReader _multiServerConfigReader;
    private InteractiveSearchRequester _requester;
    private readonly IQueueWriter<DataWithReqId> _resultQueue;
    private DateTime _fromTime = DateTimeExtensions2.MinSafeDate;
    private readonly object _syncRoot = new object();
    private readonly Guid _serverId;
    /// <summary>
    /// Starts as a placeholder with no handler, so StartSearch always has a buffer to terminate.
    /// </summary>
    private FramePartsForwardProcessBufferHelper _partsBuffer =
        new FramePartsForwardProcessBufferHelper(Guid.Empty, 0, 8192, Guid.Empty, null);
    private Guid _currentRequestId = Guid.Empty;

    public ArchiveFrameSearcher(IFrameFactory frameDecodingService, Gardalor.Config.IMultiServerConfigReader multiServerConfigReader,
        Guid serverId, DataQueue<DataWithReqId> resQueue)
    {
        if (frameDecodingService == null)
            throw new ArgumentNullException("frameDecodingService");
        if (multiServerConfigReader == null)
            throw new ArgumentNullException("multiServerConfigReader");
        _multiServerConfigReader = multiServerConfigReader;
        _resultQueue = resQueue;
        _serverId = serverId;
    }

    public void QueueNextPart(Guid requestId)
    {
        lock (_syncRoot)
        {
            // Calls for an old request id are dropped. The buffer is captured under the lock, so
            // the work item keeps it even if StartSearch swaps it.
            if (_currentRequestId != requestId) return;
            FramePartsForwardProcessBufferHelper partsBuffer = _partsBuffer;
            PartsWorkItem workItem = new PartsWorkItem(requestId, partsBuffer);
            ThreadPool.QueueUserWorkItem(ProcessNextPart, workItem);
        }
    }
    private void ProcessNextPart(object state)
    {
        try
        {
            PartsWorkItem workItem = (PartsWorkItem)state;
            lock (_syncRoot)
            {
                // The id is checked before and after the blocking GetNext, because StartSearch may
                // switch requests while it waits; results for the old id are discarded.
                if (_currentRequestId != workItem.requestId) return;
            }
            // The timeout is 86,400,000 ms, which is one day.
            FramePartResult part = workItem.partsBuffer.GetNext(24 * 60 * 60 * 1000);
            lock (_syncRoot)
            {
                if (_currentRequestId != workItem.requestId) return;
            }
            // A null part becomes an Empty status with a null link.
            if (part == null)
            {
                _resultQueue.Enqueue(new FramePartWithReqId(workItem.requestId,
                    null) { SearchStatus = ArchiveFramePartResultStatus.Empty });
            }
            else
            {
                _resultQueue.Enqueue(new FramePartWithReqId(workItem.requestId,
                    part.Link) { SearchStatus = part.Status });
            }
        }
        catch (Exception err)
        {
            LogHost.LogException(err, "kfgd,gldfl");
        }
    }
    public void StartSearch(Guid requestId, Gardalor.Archiving.InteractiveSearch.InteractiveSearchParams searchParams, int priority)
    {
        lock (_syncRoot)
        {
            // All steps run under the lock: the connection is dropped, the old buffer is stopped,
            // then the new id and the new buffer are set together, so the worker checks see a
            // consistent pair.
            ResetRequester(searchParams);
            _partsBuffer.Terminated = true;
            _partsBuffer = null;
            _currentRequestId = requestId;
            _partsBuffer = new FramePartsForwardProcessBufferHelper(Guid.Empty, priority, 8192, requestId,
                new ArchiveFramePartHandler(ReceiveNextPart));
        }
    }
    private void ResetRequester(Gardalor.Archiving.InteractiveSearch.InteractiveSearchParams searchParams)
    {
        if (_connection != null)
        {
            _connection.Dispose();
            _connection = null;
        }
        _fromTime = GetStartTime(searchParams);
        // This overwrites fromTime on the caller's own params object.
        searchParams.fromTime = _fromTime;
        _requester = CreateFrameReader(searchParams, _serverId);
    }
    protected virtual InteractiveSearchRequester CreateFrameReader(Gardalor.Archiving.InteractiveSearch.InteractiveSearchParams searchParams, Guid serverId)
    {
        var server = _multiServerConfigReader.FindServer(serverId);
        return new InteractiveSearchRequester(searchParams, server);
    }
    /// <summary>
    /// Returns the later of fromTime and the earliest channel start. With fromTime 10:00 and
    /// channels at 10:05 and 10:20, the result is 10:05. With no channels it returns
    /// DateTime.MaxValue.
    /// </summary>
    private DateTime GetStartTime(Gardalor.Archiving.InteractiveSearch.InteractiveSearchParams searchParams)
    {
        DateTime earliestChannelStart = DateTime.MaxValue;
        foreach (var channel in searchParams.ChannelParams)
        {
            if (earliestChannelStart > channel.FromTime)
                earliestChannelStart = channel.FromTime;
        }
        DateTime startTime = searchParams.fromTime;
        if (earliestChannelStart > startTime) startTime = earliestChannelStart;
        return startTime;
    }
    /// <summary>
    /// Outputs default to a null link and an Empty status, which is also what a stale id or a
    /// failed connection returns. The loop reads until a FramePartLink arrives, a status with
    /// FramesFinded false arrives, or ReceiveObject returns null; other objects are skipped.
    /// </summary>
    private void ReceiveNextPart(Guid requestId, out FramePartLink link, out ArchiveFramePartResultStatus status)
    {
        link = null;
        status = ArchiveFramePartResultStatus.Empty;
        try
        {
            ServerConnection connection;
            lock (_syncRoot)
            {
                if (_currentRequestId != requestId) return;
                connection = _connection;
            }
            if (connection == null)
            {
                lock (_syncRoot)
                {
                    _connection = _requester.CreateOperation();
                    connection = _connection;
                }
            }
            if (connection == null) return;

            object item;
            while ((item = connection.ReceiveObject()) != null)
            {
                if (item is ArchiveFramePartResultStatus)
                {
                    ArchiveFramePartResultStatus resultStatus = (ArchiveFramePartResultStatus)item;
                    status = resultStatus;
                    // A finished search opens a new operation from the same requester, clears
                    // SearchFinished on the status and keeps reading. If no operation can be
                    // created, it returns that status.
                    if (resultStatus.SearchFinished)
                    {
                        connection.Dispose();
                        lock (_syncRoot)
                        {
                            connection = _requester.CreateOperation();
                            _connection = connection;
                        }
                        if (connection == null)
                            return;
                        resultStatus.SearchFinished = false;
                        status = resultStatus;
                    }
                    else if (!resultStatus.FramesFinded)
                        return;
                }
                else if (item is FramePartLink)
                {
                    link = item as FramePartLink;
                    return;
                }
            }
        }
        catch (Exception err)
        {
            // Any failure resets both outputs to their defaults.
            LogHost.LogException(err, "Error receiving part of the frame.");
            link = null;
            status = ArchiveFramePartResultStatus.Empty;
        }
    }
    /// <summary>
    /// The request id is left unchanged, so queued items still pass their id check and read from
    /// the terminated buffer.
    /// </summary>
    public void StopSearch()
    {
        lock (_syncRoot)
        {
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
            if (_partsBuffer != null)
                _partsBuffer.Terminated = true;
        }
    }

    /// <summary>
    /// Pairs a request id with the buffer captured at the time of queueing.
    /// </summary>
    private class PartsWorkItem
    {
        public readonly FramePartsForwardProcessBufferHelper partsBuffer;
        public readonly Guid requestId;

        public PartsWorkItem(Guid requestId, FramePartsForwardProcessBufferHelper partsBuffer)
        {
            this.partsBuffer = partsBuffer;
            this.requestId = requestId;
        }
    }
}
