/*
 * Serves archive frames for one display place and one source by pairing an ArchiveFrameReceiver
 * with a FrameStreamer that is replaced whenever the search criteria change. Each seek or speed
 * call builds an ArchiveSearchCriteria, stops the current streamer, and stores the criteria in the
 * FrameSourceSwitcher. Only when they differ from the stored ones is a new streamer created and
 * the receiver reactivated. Frames raised by the streamer's loop are copied, kept if they are
 * pictures, and passed to lastFrameHandlers, while fragment search results from the receiver go to
 * fragmentsHandlers. One lock guards the current streamer reference and another guards the kept
 * frame.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

internal class CachingArchiveProvider : IDisposable, IArchiveCursor, IArchiveNavigator
{
    private readonly int placeIndex;
    /// <summary>
    /// Passed by ref to the reorderer's ResolveFrame. SeekToTime clears it, and the Find methods
    /// set it to true when the previous action was Find or Stop.
    /// </summary>
    private bool _gotFrame;
    private bool _disposed;
    /// <summary>
    /// Holds the last picture frame seen. It shares _downloadedFramesLocker, is handed to the
    /// receiver on each activation, and GetFirstFrame returns a copy of it.
    /// </summary>
    private readonly ObjectKeeper<FrameRequestDataWithLink> _lastFrameWithReqIdEx;
    private readonly object _downloadedFramesLocker = new object();
    /// <summary>
    /// Replaced on every activation and read only through _GetArchivePictureStreamer, so it stays
    /// null until the first activation.
    /// </summary>
    private FrameStreamer _currentPictureStreamer;
    private readonly object _currentPictureStreamerLocker = new object();
    /// <summary>
    /// Holds the current criteria, which are compared against new ones to decide whether the
    /// streamer must be rebuilt.
    /// </summary>
    private readonly FrameSourceSwitcher _frameSourceSwitcher;
    private readonly FrameReorderer _frameReorderer;
    private Guid _cacheRelationId;
    private readonly Guid _srcId;
    private readonly ArchiveFrameReceiver _videoSourceRecorder;

    public CachingArchiveProvider(IFramesReceiverFactory archiveFramesReceiverFabric, Guid srcId, int placeIndex, User user)
    {
        _srcId = srcId;
        this.placeIndex = placeIndex;
        _lastFrameWithReqIdEx = new ObjectKeeper<FrameRequestDataWithLink>(_downloadedFramesLocker);
        _frameSourceSwitcher = new FrameSourceSwitcher();
        _frameReorderer = new FrameReorderer(_frameSourceSwitcher);
        _videoSourceRecorder = new ArchiveFrameReceiver(archiveFramesReceiverFabric, srcId, user, null, false);
        // Fragment results found by the receiver are relayed through fragmentsHandlers with this
        // instance's placeIndex.
        _videoSourceRecorder.AddFragmentsFound(_OnAllEventsForExportHistory);
    }

    /// <summary>
    /// Raised by SeekBefore, while lastFrameHandlers is raised from the streamer loop. The frame
    /// passed to either event is disposed once the handlers return, so a handler that keeps it must
    /// copy it.
    /// </summary>
    public event Action<int, Guid, FrameRequestDataWithLink> frameHandlers;
    public event Action<int, Guid, FrameRequestDataWithLink> lastFrameHandlers;
    public event Action<int, Guid, DateTime, DateTime, List<VideoFragment>> fragmentsHandlers;

    public Guid ExportHistoryRelationId
    {
        get { return _cacheRelationId; }
        set { _cacheRelationId = value; }
    }

    public Guid sourceId
    {
        get { return _srcId; }
    }

    public bool ArePreviousFramesDisabled
    {
        get { return true; }
    }

    public bool UseLinksForAltStreamsInMultichannel
    {
        get { return true; }
    }

    public ArchiveFrameReceiverAction ReceiverAction { get; private set; }

    public void SeekBefore(FrameRequestDataWithLink frame)
    {
        // A null frame gives a null copy, which is still handed to ResolveFrame.
        using (var frameCopy = frame?.CreateTypedCopy())
        {
            using (var deserializedFrame = _frameReorderer.ResolveFrame(frameCopy, ref _gotFrame))
            {
                var handler = frameHandlers;
                handler?.Invoke(placeIndex, sourceId, deserializedFrame);
            }
        }
    }

    /// <summary>
    /// The input copy is disposed here, but the resolved frame is returned undisposed, so the
    /// caller owns it.
    /// </summary>
    public FrameRequestDataWithLink DeserializeIFrame(FrameRequestDataWithLink iFrame)
    {
        using (var frameCopy = iFrame?.CreateTypedCopy())
        {
            return _frameReorderer.ResolveFrame(frameCopy, ref _gotFrame);
        }
    }

    public FrameRequestDataWithLink FindPreviousFrame(bool forward, double velocity, bool showPictures,
        bool display, int place, int framesNumberAfterPlacing, Guid identifier, SearchTypes searchType = SearchTypes.Nearest,
        DateTime? archiveStartTime = null, bool loadSound = false, bool useOtherSearchTypesIfWeHaveSearchFailure = false, bool forceGettingTime = false)
    {
        // A download that follows a Find or a Stop starts with _gotFrame set to true.
        if (ReceiverAction == ArchiveFrameReceiverAction.Find || ReceiverAction == ArchiveFrameReceiverAction.Stop)
        {
            _gotFrame = true;
        }

        ReceiverAction = forward ? ArchiveFrameReceiverAction.DownloadingForward : ArchiveFrameReceiverAction.DownloadingBackward;
        _CheckDisposing();

        var paramsForGetFrames = new ArchiveSearchCriteria(forward, velocity, showPictures, display, place, archiveStartTime,
            loadSound, useOtherSearchTypesIfWeHaveSearchFailure, forceGettingTime, searchType, identifier);
        // The running loop is stopped before the criteria are swapped, so the old streamer does
        // not keep producing frames under new settings.
        _StopGetFramesPictureStreamer();

        // The comparison passes false here, while SeekToTime passes true.
        bool needsUpdate = _frameSourceSwitcher.IsDifferentFrom(paramsForGetFrames, false);
        _frameSourceSwitcher.SetProvider(paramsForGetFrames, true);
        if (needsUpdate)
        {
            _ActivateInternalPictureStreamer();
        }

        // FindNearestFrame follows the same steps but returns FetchPicture instead of FetchSound.
        return _GetArchivePictureStreamer().FetchSound(framesNumberAfterPlacing);
    }

    public bool HasFrames()
    {
        return _frameSourceSwitcher.GetProvider().IsActive;
    }

    public FrameRequestDataWithLink GetLastFrame()
    {
        return _GetArchivePictureStreamer()?.GetFrame();
    }

    public void SeekTo(FrameRequestDataWithLink frame)
    {
        _lastFrameWithReqIdEx.SetObject(frame);
    }

    public FrameRequestDataWithLink GetFirstFrame()
    {
        return _lastFrameWithReqIdEx.GetObjectCopy();
    }

    public void Dispose()
    {
        // A repeated Dispose returns at once.
        if (_disposed)
        {
            return;
        }

        _disposed = true;
        // Handlers are cleared before the streamer stops, and the loop callback also checks
        // _disposed, so late frames reach no subscriber.
        frameHandlers = null;
        lastFrameHandlers = null;
        fragmentsHandlers = null;

        _videoSourceRecorder.Stop();
        _videoSourceRecorder.Dispose();
        var pictureStreamer = _GetArchivePictureStreamer();
        if (pictureStreamer != null)
        {
            pictureStreamer.StopThread();
            pictureStreamer.LoopFrameRaised -= _NewPictureOnNewPictureForInternalGetFiles;
            pictureStreamer.Dispose();
        }

        _frameReorderer.Dispose();
        // The same lock was handed to the ObjectKeeper in the constructor.
        lock (_downloadedFramesLocker)
        {
            _lastFrameWithReqIdEx.ClearObject();
        }
    }

    public void Rewind()
    {
        // Setting Stop makes the next FindPreviousFrame or FindNearestFrame set _gotFrame to true.
        ReceiverAction = ArchiveFrameReceiverAction.Stop;
        _StopGetFramesPictureStreamer();
    }

    public void SeekToTime(DateTime dtPreview)
    {
        _gotFrame = false;
        ReceiverAction = ArchiveFrameReceiverAction.Find;
        _CheckDisposing();
        // These criteria are fixed apart from the timestamp: velocity 1, place 1, forceGettingTime
        // true, Nearest search and an empty camera id.
        var paramsForGetFrames = new ArchiveSearchCriteria(true, 1, true, false, 1, dtPreview,
            false, false, true, SearchTypes.Nearest, Guid.Empty);
        _StopGetFramesPictureStreamer();

        // Buffered frames are dropped so that frames from before the seek are not resolved after
        // it.
        _frameReorderer.ClearStores();
        bool needsUpdate = _frameSourceSwitcher.IsDifferentFrom(paramsForGetFrames, true);
        _frameSourceSwitcher.SetProvider(paramsForGetFrames, true);
        if (needsUpdate)
        {
            _ActivateInternalPictureStreamer();
        }

        // IsActive and Velocity from the new criteria start the loop; unlike the Find methods,
        // this call starts the loop explicitly.
        _TryAskInitAction(paramsForGetFrames.IsActive, paramsForGetFrames.Velocity);
    }

    public void SetRange(DateTime from, DateTime to)
    {
        // Results arrive through the callback registered in the constructor rather than as a
        // return value.
        _videoSourceRecorder.FindFragments(from, to);
    }

    public FrameRequestDataWithLink FindNearestFrame(bool forward, double velocity, bool showPictures, bool display, int place,
        int framesNumberAfterPlacing, Guid identifier, SearchTypes searchType, DateTime? archiveStartTime, bool loadSound,
        bool useOtherSearchTypesIfWeHaveSearchFailure, bool forceGettingTime)
    {
        if (ReceiverAction == ArchiveFrameReceiverAction.Find || ReceiverAction == ArchiveFrameReceiverAction.Stop)
        {
            _gotFrame = true;
        }

        ReceiverAction = forward ? ArchiveFrameReceiverAction.DownloadingForward : ArchiveFrameReceiverAction.DownloadingBackward;
        _CheckDisposing();

        var paramsForGetFrames = new ArchiveSearchCriteria(forward, velocity, showPictures, display, place, archiveStartTime,
            loadSound, useOtherSearchTypesIfWeHaveSearchFailure, forceGettingTime, searchType, identifier);
        _StopGetFramesPictureStreamer();

        bool needsUpdate = _frameSourceSwitcher.IsDifferentFrom(paramsForGetFrames, false);
        _frameSourceSwitcher.SetProvider(paramsForGetFrames, true);
        if (needsUpdate)
        {
            _ActivateInternalPictureStreamer();
        }

        return _GetArchivePictureStreamer().FetchPicture(framesNumberAfterPlacing);
    }

    public void Pause()
    {
        _CheckDisposing();
        var internalPictureStreamer = _GetArchivePictureStreamer();
        internalPictureStreamer?.FlushQueue();
    }

    public void SetSpeed(double? speed)
    {
        ReceiverAction = ArchiveFrameReceiverAction.DownloadingForward;
        _CheckDisposing();
        var currentParameters = _frameSourceSwitcher.GetProvider();
        // A speed change rebuilds the criteria from the current ones with the place set to the
        // distributor queue size. A null speed keeps the current velocity, and forceGettingTime
        // becomes false.
        int place = ArchiveCacheSettings.MaxDistributorQueueSize;
        var downloadingParameters = new ArchiveSearchCriteria(currentParameters.IsActive, speed ?? currentParameters.Velocity, currentParameters.IsReverse, true,
            place, currentParameters.TimeStamp, currentParameters.IncludeAudio, currentParameters.UseOtherSearchTypesIfWeHaveSearchFailure,
            false, currentParameters.SearchMode, currentParameters.CameraId);
        _StopGetFramesPictureStreamer();
        bool needsUpdate = _frameSourceSwitcher.IsDifferentFrom(downloadingParameters, false);
        _frameSourceSwitcher.SetProvider(downloadingParameters, true);
        if (needsUpdate)
        {
            _ActivateInternalPictureStreamer();
        }
    }

    /// <summary>
    /// Returns true when no streamer exists yet or the current one is draining. CanLoad and
    /// IsSeeking both check this first.
    /// </summary>
    public bool TryMoveNext()
    {
        var pictureStreamer = _GetArchivePictureStreamer();
        return pictureStreamer == null || pictureStreamer.IsDraining;
    }

    public bool CanLoad()
    {
        if (TryMoveNext())
        {
            return true;
        }

        // Returns true only if the reorderer still holds pending frames.
        return _frameReorderer.HasPendingFrames();
    }

    public bool IsSeeking()
    {
        if (TryMoveNext())
        {
            return false;
        }

        // Seeking is reported only while the streamer is running and the reorderer has nothing
        // buffered.
        return _frameReorderer.IsEmpty();
    }

    private void _ActivateInternalPictureStreamer()
    {
        _CheckDisposing();
        var parameters = _frameSourceSwitcher.GetProvider();
        // The receiver is stopped and the new streamer is installed before validation. If a check
        // throws, the new streamer stays current and the receiver stays stopped.
        _videoSourceRecorder.Stop();
        var pictureStreamer = _CreateArchivePictureStreamer(parameters.ResultLimit);
        if (parameters.IsLive && parameters.IsExact)
        {
            throw new ArgumentException("LoadSound");
        }

        if (parameters.IsLive && !parameters.TimeStamp.HasValue)
        {
            throw new ArgumentException("StartTime");
        }

        // The receiver gets a copy of the kept frame, and that copy is disposed once Activate
        // returns.
        using (var lastFrame = _lastFrameWithReqIdEx.GetObjectCopy())
        {
            _videoSourceRecorder.Activate(parameters, pictureStreamer, lastFrame);
        }
    }

    /// <summary>
    /// Reads the current streamer under the lock. It returns null until the first activation.
    /// </summary>
    private FrameStreamer _GetArchivePictureStreamer()
    {
        FrameStreamer pictureStreamer;
        lock (_currentPictureStreamerLocker)
        {
            pictureStreamer = _currentPictureStreamer;
        }

        return pictureStreamer;
    }

    /// <summary>
    /// The old streamer is unsubscribed and disposed outside the lock, and only the reference swap
    /// is locked. The argument comes from the criteria's ResultLimit.
    /// </summary>
    private FrameStreamer _CreateArchivePictureStreamer(int framesNumberAfterPlacing)
    {
        var pictureStreamer = _GetArchivePictureStreamer();
        if (pictureStreamer != null)
        {
            pictureStreamer.LoopFrameRaised -= _NewPictureOnNewPictureForInternalGetFiles;
            pictureStreamer.Dispose();
        }

        var newStreamer = new FrameStreamer(framesNumberAfterPlacing, _frameReorderer);
        newStreamer.LoopFrameRaised += _NewPictureOnNewPictureForInternalGetFiles;
        lock (_currentPictureStreamerLocker)
        {
            _currentPictureStreamer = newStreamer;
        }

        return newStreamer;
    }

    private void _NewPictureOnNewPictureForInternalGetFiles(FrameRequestDataWithLink frame)
    {
        // Frames that arrive after Dispose are ignored.
        if (_disposed)
        {
            return;
        }
        using (var copiedFrame = frame.CreateTypedCopy())
        {
            _AddToFramesWithReqIdStorage(copiedFrame);
            var handler = lastFrameHandlers;
            handler?.Invoke(placeIndex, sourceId, copiedFrame);
        }
    }

    private void _AddToFramesWithReqIdStorage(FrameRequestDataWithLink frame)
    {
        // Only Picture frames replace the kept frame, so sound or other frame types never become
        // the frame reported by GetFirstFrame.
        if (frame.FrameType != FrameTypes.Picture)
        {
            return;
        }

        _lastFrameWithReqIdEx.SetObject(frame);
    }

    private void _TryAskInitAction(bool forward, double velocity)
    {
        _GetArchivePictureStreamer().StartLoop(forward, velocity);
    }

    private void _StopGetFramesPictureStreamer()
    {
        _GetArchivePictureStreamer()?.StopThread();
    }

    private void _CheckDisposing()
    {
        if (_disposed)
        {
            throw new ObjectDisposedException("CachingArchiveProviderMcForExpert");
        }
    }

    /// <summary>
    /// objId comes from the receiver and is forwarded as is, rather than replaced with _srcId.
    /// </summary>
    private void _OnAllEventsForExportHistory(Guid objId, DateTime from, DateTime to, List<VideoFragment> fragments)
    {
        fragmentsHandlers?.Invoke(placeIndex, objId, from, to, fragments);
    }
}
