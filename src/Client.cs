/*
 * Declares the service, callback and data contracts that the client code uses, and part of
 * DvrArchiveProvider, which plays back archived video from a DVR camera channel. Play and
 * FindVideoFrame flag the running playback as stopped and then start a new worker thread that
 * carries a PlayData. The worker waits for the previous thread and attaches its own frame and
 * event queues to the channel under PlayData.Id. It then forwards each frame as a play frame or a
 * found frame, depending on the current action, and detaches the queues when it exits. Fragment
 * searches run asynchronously, and their results are converted into VideoFragment lists.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Storage.Archive;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using Gardalor.SelfDiagnostics;
using Gardalor.SelfDiagnostics.Issues;
using Gardalor.Util;

using Gardalor.ActiveDirectory;
using Gardalor.Archiving.InteractiveSearch;

public static class ModeNames
{
    public const string Swap = "swap";
}

public interface IVersionInfo
{
    System.Version GetAssemblyVersion();
    System.Version GetProtocolVersion();
    string GetDisplayName();
}

public delegate void ResultCallback(SearchResult2 result);


public interface ISessionHandle : IDisposable
{
    Guid SessionId { get; }

    bool Accepts(SessionRequest request);
    event Action Closed;
}

public interface IServerInfoReceiver : IService
{
    Task<ServerInfoEx> ReceiveServerInfoExAsync();
}

internal interface IScheduleItem
{
    bool IsSheduled(DateTime utcTime, SelectedStatus status);
    int Priority { get; }
}

public interface IStartableService
{
    void Start();
    void Stop();

    event EventHandler Started;
    event EventHandler Stopped;
    event EventHandler ErrorRaised;
    event EventHandler ConfigChanged;
}

public interface IBitmapRenderer
{
    System.Drawing.Bitmap RenderBitmap(int width, int height, byte[] data, int stride);
}

public interface IFrameWriter
{
    /// <summary>
    /// The second overload also reports a byte count through bytesForWriting; both return a bool
    /// instead of a Task despite the Async suffix.
    /// </summary>
    bool TryWriteAsync(RawFrameWrapper frame);
    bool TryWriteAsync(RawFrameWrapper frame, out Int32 bytesForWriting);
}

public interface IAppProvider : IService
{
    AppSession CreateSession(IRawFramesProviderLocator locator);
    AppSession GetCurrentSession();
}

public interface IModuleInfo : IService
{
    string Name { get; }
    string Version { get; }

    string Description { get; }
    int BuildNumber { get; }
}

public interface IPeriodicTask
{
    bool IsEnabled { get; set; }
    TimeSpan Interval { get; set; }

    void Start();
    void Stop();
}

public interface IIssueReporter : IService, IDisposable, IEventBroker
{
    void RaiseIssue(IssueCode code);
}

public interface ICredentialValidator
{
    bool ValidateCredentials(int userId, string password);
    bool CheckCredentials(int userId, string password);
}

public interface IConsumerCounter
{
    void AddConsumers(int cnt);
    void DelConsumers(int cnt);
}


internal interface IKeyStore
{
    KeyEntry FindEntry(string key, string value);
    bool HasEntry(string key, string value);
    bool IsValidKey(string key);
}

#region ArchiveIteractivesearch


public interface IArchiveLoader
{
    void LoadArchive();
    void UnloadAchive();
}

#endregion

public delegate void CoreEventCallback
(
    CoreEventModel coreEventModel
);


/// <summary>
/// Mutable struct with public fields: assigning or passing it copies all three coordinates, so
/// changing a copy leaves the original unchanged.
/// </summary>
public struct Vector3D
{
    public double X;
    public double Y;
    public double Z;
}

public interface IRunnable
{
    void Run();
    void Halt();
}

/// <summary>
/// Besides the two indexes, the function receives a log list it may append to and a colour comparer
/// taking six bytes and two ColorCluster values, returning a double score.
/// </summary>
public delegate double PatternScoreFunction(VideoObjectIndex objIx1, VideoObjectIndex patternIx2, List<string> log,
    Func<byte, byte, byte, byte, byte, byte, ColorCluster, ColorCluster, double> compareColors);

/// <summary>
/// Results come back only through the two out parameters, so every implementation must assign both
/// link and operationStatus before returning.
/// </summary>
public delegate void ArchiveFramePartHandler(Guid reqId, out FramePartLink link,
    out ArchiveFramePartResultStatus operationStatus);

public interface IServiceHost : IService
{
    IServerDescriptor GetUserService();
    IDataSnapshotProvider GetDeviceService();
    ITimeTextSink GetChannelService();
    IArchiveControllerSource GetArchiveControllerSource();
    IDispatcherScheduler GetEventService();
    ISettingsProvider GetSettingsService();
    IDirectoryUserProvider FindDirectoryUser(ActiveDirectoryUser user);
    INetworkAdapterService GetLicenseService();
    IEncoderFactory GetNotificationService();
    IDriveHardwareManager GetLogService();
    ICredentialValidator GetCredentialValidator();
    IStatusSource GetSchedulerService();
    IServiceInstaller GetRecordingService();
    IProcessLauncher GetPlaybackService();
    IDriveProvider GetTimeService();
    IBufferManagerProvider GetPtzService();
    IRunnable GetRunnable();
    IPriorityHandler GetPriorityHandler();
    IVersionInfo GetVersionInfo();
    IBuildInfo GetFrameCodec();
    IBitmapRenderer GetBitmapRenderer();
}

public interface IAuthService : IService
{
    ICrossCameraSearch Authenticate(AuthInfo authInfo);
    IRecordingRegistry GetUserInfo();
    IGroupHierarchy GetServerPermissions();
}

public interface ISettingsMerger
{
    MergedSettings Merge(SettingsSource source, MergedSettings settings);
}


public interface IArchiveSearch : IDisposable
{
    void Stop();
    FrameHolder TakeFrame();
    void QueueFrame(FrameHolder frame);
    void RemoveFrame(FrameHolder frame);
    void SetPosition(DateTime time);
    void SetRange(DateTime start, DateTime end);

    /// <summary>
    /// Every parameter after requestId has a default, so callers can pass just the direction,
    /// speed, filters, count, timeout and request id.
    /// </summary>
    FrameHolder FindFrame(bool forward, double speed, bool keyFramesOnly, bool skipEmpty, int maxCount, int timeoutMs,
        Guid requestId, SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = default(DateTime?),
        bool exact = false, bool includeEvents = false, bool restart = false);
}

public partial class DvrArchiveProvider : ArchiveProviderBase
{
    /// <summary>
    /// Cancels playback and any pending fragment request, then stops channel event processing, and
    /// only then calls base.Dispose, so the channel is still in place while the cancellations run.
    /// </summary>
    public override void Dispose()
    {
        CancelAll();

        if (_dvrCameraChannel != null)
        {
            _dvrCameraChannel.StopEventsProcessing();
        }

        base.Dispose();
    }

    private void CancelAll()
    {
        StopPlayback();
        CancelFragmentsRequest();
    }

    /// <summary>
    /// Reads _playData into a local once so that the null check and the write act on the same
    /// object even if StartWorker replaces the field concurrently. This only raises the flag; the
    /// worker notices it at its next loop check and is not joined here.
    /// </summary>
    private void StopPlayback()
    {
        PlayData playData = _playData;

        if (playData != null)
        {
            playData.Stopped = true;
        }
    }

    /// <summary>
    /// Exceptions from Cancel are logged and swallowed so that Dispose and CancelAll continue; the
    /// field is cleared only after Cancel returns normally.
    /// </summary>
    private void CancelFragmentsRequest()
    {
        try
        {
            if (_fragmentsRequest != null)
            {
                _fragmentsRequest.Cancel();
                _fragmentsRequest = null;
            }
        }
        catch (Exception exception)
        {
            ErrorLogger.LogException(exception, "yuuytjgdufddftsdsdsdm");
        }
    }

    /// <summary>
    /// Starts a worker with no direction (null) at normal speed; because the action is Find, the
    /// worker sends its frames through SendFoundFrame. Without a channel, the method only stops the
    /// current playback.
    /// </summary>
    public override void FindVideoFrame(DateTime time)
    {
        StopPlayback();

        if (_dvrCameraChannel != null)
        {
            _action = ArchiveFrameReceiverAction.Find;
            StartWorker(null, PlaybackSpeeds.Normal, time);
        }
    }

    /// <summary>
    /// When no start time is given, playback resumes from the timestamp of the last picture frame
    /// the worker stored. If there is none, the method returns after the old playback was already
    /// stopped and _action already changed, so nothing plays.
    /// </summary>
    public override void Play(bool forward, double speed, bool keyFramesOnly, bool skipEmpty, int quality, DateTime? startTime = default(DateTime?),
        bool exact = false, bool includeEvents = false, bool restart = false, SearchTypes searchType = SearchTypes.Nearest)
    {
        StopPlayback();

        if (_dvrCameraChannel != null)
        {
            _action = forward ? ArchiveFrameReceiverAction.PlayForward : ArchiveFrameReceiverAction.PlayBackward;

            if (startTime == null)
            {
                using (var frameRefCopy = LastFrameWithReqIdEx.GetObjectCopy())
                {
                    if (frameRefCopy != null && frameRefCopy.frame != null)
                    {
                        startTime = frameRefCopy.frame.FrameWrapper.TimeStamp;
                    }
                }
            }

            if (startTime == null)
            {
                return;
            }

            StartWorker(forward, speed, startTime.Value);
        }
    }

    /// <summary>
    /// Each call makes a new PlayData with a fresh Id and records the current worker as
    /// PreviousThread. For example, when Play is called twice, the second worker interrupts and
    /// joins the first (waiting at most _joinTimeout) before attaching queues, so the two normally
    /// do not read the shared queues at once.
    /// </summary>
    private void StartWorker(bool? forward, double speed, DateTime startTime)
    {
        _playData = new PlayData
        {
            PreviousThread = _workerThread,
            Speed = speed,
            Forward = forward,
            StartTime = startTime,
            Id = Guid.NewGuid()
        };
        _workerThread = ThreadUtils.CreateThread(WorkFunc,
            "ArchiveProviderDvr WorkFunc", ThreadPriority.BelowNormal);
        _workerThread.Start(_playData);
    }

    public override bool CanSeek()
    {
        return false;
    }

    public override void RequestNextFrames(bool forward, double speed, bool keyFramesOnly, bool skipEmpty, int maxCount, int timeoutMs,
        SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = default(DateTime?), bool exact = false, bool includeEvents = false,
        bool restart = false)
    {
    }

    public override bool CanPause()
    {
        return false;
    }

    /// <summary>
    /// Frames are pushed to listeners by the worker thread instead of being pulled, so this returns
    /// null.
    /// </summary>
    public override FrameHolder GetNextFrames(bool forward, double speed, bool keyFramesOnly, bool skipEmpty, int maxCount, int timeoutMs,
        Guid requestId,
        SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = default(DateTime?), bool exact = false, bool includeEvents = false,
        bool restart = false)
    {
        return null;
    }

    public override bool SupportsFragments()
    {
        return true;
    }

    /// <summary>
    /// Keeps the returned request in _fragmentsRequest so that CancelFragmentsRequest can cancel
    /// it; a second call replaces the stored request. Results arrive later in OnFragmentsReceived.
    /// </summary>
    public override void FindFragments(DateTime start, DateTime end)
    {
        lock (_syncRoot)
        {
            if (_dvrCameraChannel != null)
            {
                _fragmentsRequest = _dvrCameraChannel.CameraService.GetDeviceArchiveController()
                    .GetFragmentsAsync(start, end,
                        OnFragmentsReceived);
            }
        }
    }

    /// <summary>
    /// Each archive fragment becomes a Normal VideoFragment with an empty Guid and start and end
    /// links on SourceId. For example, fragments 10:00–10:05 and 10:07–10:09 give two
    /// VideoFragments. A null list yields an empty list, so RaiseFragmentsFound is called in every
    /// case.
    /// </summary>
    private void OnFragmentsReceived(DateTime start, DateTime end, List<ArchiveFragment> fragments)
    {
        var result = new List<VideoFragment>();

        if (fragments != null)
        {
            foreach (var fragment in fragments)
            {
                result.Add(new VideoFragment(Guid.Empty,
                    new FrameLink(SourceId, fragment.StartTime, null),
                    new FrameLink(SourceId, fragment.EndTime, null), FragmentTypes.Normal));
            }
        }

        RaiseFragmentsFound(start, end, result);
    }

    /// <summary>
    /// Sets the Stop action before raising the stop flag, so a worker still running reads Stop as
    /// the action and sends any further frames as found frames rather than play frames.
    /// </summary>
    public override void Stop()
    {
        try
        {
            if (_dvrCameraChannel != null)
            {
                _action = ArchiveFrameReceiverAction.Stop;
                StopPlayback();
            }
        }
        catch (Exception exception)
        {
            ErrorLogger.LogException(exception, "gdufddftsdsdsdm");
        }
    }

    /// <summary>
    /// Captures the request id at start; when _requestId later changes, the worker returns at its
    /// next check. Each pass waits briefly with Dequeue(10) for a first frame and then drains the
    /// queue without waiting. Next it checks for inactivity and drains events, in that order.
    /// </summary>
    private void WorkFunc(object state)
    {
        try
        {
            var requestId = CurrentRequestId;
            var playData = (PlayData)state;

            if (playData.PreviousThread != null)
            {
                ThreadUtils.SleepInterruptAndAbort(playData.PreviousThread);
                playData.PreviousThread.Join(_joinTimeout);
            }

            AttachQueues(playData);

            var leaveWorkFuncTimeStamp = Environment.TickCount;

            try
            {
                while (!playData.Stopped)
                {
                    try
                    {
                        var frameRef = _frameQueue.Dequeue(10);

                        while (!playData.Stopped && frameRef != null)
                        {
                            // The holder is disposed after sending. Picture frames are also kept
                            // in LastFrameWithReqIdEx so that Play without a start time can resume
                            // from them.
                            using (var frameHolder = new FrameHolder(CurrentRequestId, frameRef.FrameWrapper.FrameType,
                                frameRef, new FrameLink(frameRef.SrcId, frameRef.FrameWrapper.TimeStamp, null),
                                null))
                            {
                                if (frameRef.FrameWrapper.FrameType == FrameTypes.Picture)
                                {
                                    LastFrameWithReqIdEx.SetObject(frameHolder);
                                }

                                var action = CurrentAction;

                                if (requestId != CurrentRequestId)
                                {
                                    return;
                                }

                                if (action == ArchiveFrameReceiverAction.PlayForward ||
                                    action == ArchiveFrameReceiverAction.PlayBackward)
                                {
                                    SendPlayFrame(frameHolder);
                                }
                                else
                                {
                                    SendFoundFrame(frameHolder);
                                }
                            }

                            // Reset after every delivered frame, so the inactivity check measures
                            // time since the last frame rather than since the worker started.
                            leaveWorkFuncTimeStamp = Environment.TickCount;

                            frameRef = _frameQueue.Dequeue();
                        }

                        if (playData.Stopped)
                        {
                            return;
                        }

                        // Environment.TickCount counts milliseconds, so 120000 is a two-minute
                        // window measured from the last delivered frame.
                        if (!_intervalChecker.IsWithinInterval(
                            leaveWorkFuncTimeStamp, 120000))
                        {
                            var timeoutAction = CurrentAction;

                            // A picture holder with no frame marks the timeout; after sending it
                            // the worker returns, and the finally block detaches the queues.
                            var emptyPicture = new FrameHolder(CurrentRequestId, FrameTypes.Picture, null,
                                null, null);

                            if (requestId != CurrentRequestId)
                            {
                                return;
                            }

                            if (timeoutAction == ArchiveFrameReceiverAction.PlayForward ||
                                timeoutAction == ArchiveFrameReceiverAction.PlayBackward)
                            {
                                SendPlayFrame(emptyPicture);
                            }
                            else
                            {
                                SendFoundFrame(emptyPicture);
                            }

                            return;
                        }

                        // Drains all pending events; any event other than end-of-data is dropped.
                        while (true)
                        {
                            var rawEvent = _dvrEventQueue.Dequeue();

                            if (rawEvent == null)
                            {
                                break;
                            }

                            if (rawEvent.RawEvent is DevicelArchiveEndOfDataEvent)
                            {
                                // Метка сигнализирующая о том, что достигнут конец архива.

                                var endPicture = new FrameHolder(CurrentRequestId, FrameTypes.Picture, null,
                                    null, true);

                                var endAction = CurrentAction;

                                if (requestId != CurrentRequestId)
                                {
                                    return;
                                }

                                if (endAction == ArchiveFrameReceiverAction.PlayForward ||
                                    endAction == ArchiveFrameReceiverAction.PlayBackward)
                                {
                                    SendPlayFrame(endPicture);
                                }
                                else
                                {
                                    SendFoundFrame(endPicture);
                                }

                                return;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        ErrorLogger.LogException(exception, "dfinwemf kdsvd");
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the early returns for a changed request, a timeout
                // and end of data.
                DetachQueues(playData);
            }
        }
        catch (Exception exception)
        {
            ErrorLogger.LogException(exception, "fjkfdkdfl,ldf");
        }
    }

    /// <summary>
    /// Detaches by this worker's PlayData.Id, so only its own queues are removed. It then stops the
    /// Special stream and clears leftover items so the next worker starts from empty queues.
    /// </summary>
    private void DetachQueues(PlayData playData)
    {
        var id = playData.Id;
        _dvrCameraChannel.DetachEventQueue(id);
        _dvrCameraChannel.DetachFrameQueue(ChannelStreamTypes.Special, id);
        _dvrCameraChannel.StopReceivingFrames(ChannelStreamTypes.Special);
        ClearQueues();
    }

    private void ClearQueues()
    {
        _frameQueue.Clear();
        _dvrEventQueue.Clear();
    }

    /// <summary>
    /// Clears the queues first so that items left from a previous session are not delivered. The
    /// queues are attached before SetPlayParameters and StartReceivingFrames so that the first
    /// frames of the new position land in them.
    /// </summary>
    private void AttachQueues(PlayData playData)
    {
        ClearQueues();
        var id = playData.Id;
        _dvrCameraChannel.AttachFrameQueue(ChannelStreamTypes.Special, id, _frameQueue);
        _dvrCameraChannel.AttachEventQueue(id, _dvrEventQueue);
        _dvrCameraChannel.CameraService.GetDeviceArchiveController().SetPlayParameters(playData.StartTime,
            _dvrSearchMode, playData.Forward, playData.Speed);
        _dvrCameraChannel.StartReceivingFrames(ChannelStreamTypes.Special);
    }

    /// <summary>
    /// Per-session state shared by the calling threads and the worker: Stopped is written by
    /// StopPlayback and read by the worker loop, and PreviousThread lets the new worker wait for
    /// the old one.
    /// </summary>
    private class PlayData
    {
        public Thread PreviousThread;
        public double Speed;
        public bool? Forward;
        public DateTime StartTime;
        public Guid Id;
        public bool Stopped;
    }

    /// <summary>
    /// The action and request id are read under _syncRoot, so the worker sees a consistent value at
    /// each check.
    /// </summary>
    private ArchiveFrameReceiverAction CurrentAction
    {
        get { lock (_syncRoot) return _action; }
    }

    private Guid CurrentRequestId
    {
        get { lock (_syncRoot) return _requestId; }
    }
}
