/*
 * Adapts a DvrArchiveProvider to IArchiveNavigator by buffering the frames it pushes into a
 * bounded queue that FindNearestFrame drains. The constructor wires the provider callbacks and
 * Dispose unwires them. Those callbacks queue frames or, after SeekToTime, hand the found frame to
 * the completion handlers, and fragment search results are forwarded with the place index. For
 * flow control, the provider is stopped once more than 4000 frames are buffered. It is restarted
 * from the last buffered time stamp after the consumer drains the queue below 2000. Rewind, or a
 * change in FindNearestFrame's first flag, clears the queue and restarts playback.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;

internal partial class PlaybackFrameSource : IDisposable, IArchiveNavigator
{
    /// <summary>
    /// Hard capacity passed to the frame queue.
    /// </summary>
    private const int _maxQueueSize = 10000;
    /// <summary>
    /// When a paused buffer drops below this count, FindNearestFrame restarts playback.
    /// </summary>
    private const int _bufferSizeStart = 2000;
    /// <summary>
    /// Once the buffer holds more than this count, the delivered-frame handler stops the provider.
    /// </summary>
    private const int _bufferSizeWorking = 4000;
    protected readonly object SyncRoot;
    protected readonly ObjectKeeper<FrameRequestDataWithLink> LastFrameWithReqIdEx;
    /// <summary>
    /// Set after playback restarts from _lastNewFrameTimeStamp, and cleared when the first frame at
    /// or after that stamp arrives.
    /// </summary>
    private bool _playOldFrames;
    /// <summary>
    /// Set while the provider is stopped because the buffer is full; frames delivered in that state
    /// are not queued.
    /// </summary>
    private bool _findingOldFrames;
    private readonly int placeIndex;
    private readonly DataQueue<FrameRequestDataWithLink> _frames;
    /// <summary>
    /// Time stamp of the frame that pushed the buffer past the working size; playback resumes from
    /// here.
    /// </summary>
    private DateTime _lastNewFrameTimeStamp;
    private PlayParameters _lastCommand;
    /// <summary>
    /// Starts true so that the first FindNearestFrame call starts playback.
    /// </summary>
    private bool _needClear;
    private bool _isScr;
    /// <summary>
    /// Set by SeekToTime; the next frame from the dropped-frame callback is taken as the seek
    /// result.
    /// </summary>
    private bool _findingFrame;
    private readonly Guid _key;

    public PlaybackFrameSource(DvrArchiveProvider provider, int index)
    {
        SyncRoot = new object();
        _frames = new DataQueue<FrameRequestDataWithLink>(_maxQueueSize, false, false);
        _needClear = true;
        _provider = provider;
        placeIndex = index;
        _key = _provider.ChannelId;
        LastFrameWithReqIdEx = new ObjectKeeper<FrameRequestDataWithLink>(SyncRoot);
        // Delivered frames feed the buffer, dropped-frame callbacks serve seeks, and fragment
        // results go to the search handlers.
        _provider.AddFrameDelivered(GetAnalyticsFromProviderHandler);
        _provider.AddFrameDropped(GetFrameFromProviderHandler);
        _provider.AddFragmentsFound(AddFindingResultHandler);
    }

    public void AddFrameArrived(Action<int, Guid, FrameRequestDataWithLink> newFrameHandler)
    {
        frameHandlers += newFrameHandler;
    }

    public void RemoveFrameArrived(Action<int, Guid, FrameRequestDataWithLink> newFrameHandler)
    {
        frameHandlers -= newFrameHandler;
    }

    public void AddFrameCompleted(Action<int, Guid, FrameRequestDataWithLink> newAnalyticsHandler)
    {
        lastFrameHandlers += newAnalyticsHandler;
    }

    public void RemoveFrameCompleted(Action<int, Guid, FrameRequestDataWithLink> newAnalyticsHandler)
    {
        lastFrameHandlers -= newAnalyticsHandler;
    }

    public void AddFragmentsFound(Action<int, Guid, DateTime, DateTime, List<VideoFragment>> searchFinishedHandler)
    {
        fragmentsHandlers += searchFinishedHandler;
    }

    public void RemoveFragmentsFound(
        Action<int, Guid, DateTime, DateTime, List<VideoFragment>> searchFinishedHandler)
    {
        fragmentsHandlers -= searchFinishedHandler;
    }

    public Guid GetChannelId()
    {
        return _key;
    }

    public bool GetIsLive()
    {
        return false;
    }

    public bool GetIsPaused()
    {
        return false;
    }

    public Guid GetSessionId()
    {
        return _provider.SessionId;
    }
    public void SetSessionId(Guid key)
    {
        _provider.SessionId = key;
    }
    public FrameRequestDataWithLink FindPreviousFrame(bool needClear, double speed, bool reverse, bool needFrame,
        int width, int height, Guid requestId, SearchTypes searchType = SearchTypes.Nearest,
        DateTime? dateTime = null, bool addTimeStamp = false, bool isOriginalImageRequired = false, bool getPreview = false)
    {
        return null;
    }

    public FrameRequestDataWithLink GetFirstFrame()
    {
        return LastFrameWithReqIdEx.GetObjectCopy();
    }

    public void SeekTo(FrameRequestDataWithLink lastFrameWithRequestIdEx)
    {
        LastFrameWithReqIdEx.SetObject(lastFrameWithRequestIdEx);
    }

    public void SeekBefore(FrameRequestDataWithLink frameWithRequestId)
    {
        RaiseVideoFramesWithReqIdEvent(frameWithRequestId);
    }

    public void SeekToTime(DateTime date)
    {
        // Clearing both flow-control flags keeps FindNearestFrame from restarting playback at the
        // old resume stamp after this seek.
        _findingFrame = true;
        _playOldFrames = false;
        _findingOldFrames = false;
        _provider.FindVideoFrame(date);
    }

    public void SetRange(DateTime start, DateTime end)
    {
        // Widens the searched span by one hour on each side; results arrive through
        // AddFindingResultHandler.
        _provider.FindFragments(DateTimeExtensions.AddHoursClamped(start, -1d), DateTimeExtensions.AddHoursClamped(end, 1d));
    }

    public FrameRequestDataWithLink FindNearestFrame(bool isScr, double speed, bool backward, bool needFrame,
        int width, int height, Guid requestId, SearchTypes searchType = SearchTypes.Nearest,
        DateTime? dateTime = null, bool addTimeStamp = false, bool isOriginalImageRequired = false, bool getPreview = false)
    {
        // Playback is started only after construction or Rewind, or when the first flag differs
        // from the previous call; otherwise the call only drains the buffer.
        if (_isScr != isScr || _needClear)
        {
            _needClear = false;
            _isScr = isScr;
            _frames.Clear();
            _playOldFrames = false;
            _findingOldFrames = false;

            // The arguments are stored in the order Play takes them, so the restart below can
            // replay the same call with a new start time.
            _lastCommand = new PlayParameters
            {
                Reverse = isScr,
                Speed = speed,
                WithAudio = backward,
                WithOverlay = needFrame,
                Quality = width,
                IsOriginalImageRequired = isOriginalImageRequired,
                IsLooped = addTimeStamp,
                IsStepping = getPreview,
                SearchMode = searchType,
                StartTime = dateTime
            };

            _provider.Play(isScr, speed, backward, needFrame, width, dateTime, addTimeStamp, isOriginalImageRequired,
                getPreview, searchType);
        }

        // Example: the buffer passed 4000 frames and the provider was stopped. Once the consumer
        // has taken it down to 1999, playback restarts from _lastNewFrameTimeStamp, and
        // _playOldFrames marks earlier frames as already buffered.
        if ((_findingOldFrames) && (_frames.Count < _bufferSizeStart && !_playOldFrames))
        {
            _playOldFrames = true;
            _findingOldFrames = false;
            _lastCommand.StartTime = _lastNewFrameTimeStamp;
            _provider.Play(_lastCommand.Reverse, _lastCommand.Speed, _lastCommand.WithAudio,
                _lastCommand.WithOverlay, _lastCommand.Quality, _lastCommand.StartTime, _lastCommand.IsLooped,
                _lastCommand.IsOriginalImageRequired, _lastCommand.IsStepping, _lastCommand.SearchMode);
        }

        // Passes 60000 as the queue's timeout and returns whatever the queue yields to the caller.
        return _frames.Dequeue(60000);
    }

    public void Rewind()
    {
        // The next FindNearestFrame call clears the buffer and starts playback again.
        _needClear = true;
        _playOldFrames = false;
        _findingOldFrames = false;
        _provider.Stop();
    }

    public void Dispose()
    {
        // Listeners are dropped and the provider callbacks unwired before the provider is
        // disposed, so callbacks that still arrive find no listeners.
        frameHandlers = null;
        lastFrameHandlers = null;
        fragmentsHandlers = null;
        _provider.RemoveFrameDelivered(GetAnalyticsFromProviderHandler);
        _provider.RemoveFrameDropped(GetFrameFromProviderHandler);
        _provider.RemoveFragmentsFound(AddFindingResultHandler);
        _provider.Dispose();
        _frames.Clear();
    }

    private void AddFindingResultHandler(Guid requestId, DateTime start, DateTime end, List<VideoFragment> fragments)
    {
        SendSearchFinished(requestId, start, end, fragments);
    }

    private void GetFrameFromProviderHandler(Guid key, FrameRequestDataWithLink frameWithRequestIdEx)
    {
        // A pending SeekToTime takes this frame as its result: queued frames are discarded, the
        // frame becomes what GetFirstFrame returns, and the completion handlers receive it.
        if (_findingFrame)
        {
            _frames.Clear();
            _findingFrame = false;
            SeekTo(frameWithRequestIdEx);
            SendAnalyticsResult(key, frameWithRequestIdEx);
        }
        else
        {
            _frames.Enqueue(frameWithRequestIdEx.CreateTypedCopy());
        }
    }

    private void GetAnalyticsFromProviderHandler(Guid key, FrameRequestDataWithLink frameWithRequestIdEx)
    {
        // Frames without image data bypass the flow-control checks and are always queued.
        if (frameWithRequestIdEx.frame == null)
        {
            _frames.Enqueue(frameWithRequestIdEx.CreateTypedCopy());
            return;
        }

        // After a restart, frames older than the resume stamp were already buffered before the
        // stop, so they are discarded.
        if (_playOldFrames && frameWithRequestIdEx.frame.FrameWrapper.TimeStamp < _lastNewFrameTimeStamp)
        {
            return;
        }

        // While the provider is stopped, late frames are not queued; the restart fetches them
        // again starting at the resume stamp.
        if (!_findingOldFrames)
        {
            _frames.Enqueue(frameWithRequestIdEx.CreateTypedCopy());
        }

        if (_playOldFrames)
        {
            _playOldFrames = false;
        }

        // Going past 4000 buffered frames stops the provider and records this frame's stamp as the
        // resume point.
        if ((!_findingOldFrames) && _frames.Count > _bufferSizeWorking)
        {
            _provider.Stop();
            _findingOldFrames = true;
            _lastNewFrameTimeStamp = frameWithRequestIdEx.frame.FrameWrapper.TimeStamp;
        }
    }

    private void RaiseVideoFramesWithReqIdEvent(FrameRequestDataWithLink obj)
    {
        // The placeIndex given to the constructor tells listeners which source raised the event.
        frameHandlers?.Invoke(placeIndex, _provider.ChannelId, obj);
    }

    private void SendSearchFinished(Guid requestId, DateTime start, DateTime end,
        List<VideoFragment> fragments)
    {
        fragmentsHandlers?.Invoke(placeIndex, requestId, start, end, fragments);
    }

    private void SendAnalyticsResult(Guid requestId, FrameRequestDataWithLink obj)
    {
        lastFrameHandlers?.Invoke(placeIndex, requestId, obj);
    }

    private class PlayParameters
    {
        public bool Reverse;
        public double Speed;
        public bool WithAudio;
        public bool WithOverlay;
        public int Quality;
        public DateTime? StartTime;
        public bool IsLooped;
        public bool IsOriginalImageRequired;
        public bool IsStepping;
        public SearchTypes SearchMode;
    }
}
