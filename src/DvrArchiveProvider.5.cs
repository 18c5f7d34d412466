/*
 * Plays back a device-side archive for one channel, running each play or find request on its own
 * background thread. Play and FindVideoFrame flag the current request as stopped and start a new
 * thread. That thread first stops and joins the previous one, then attaches a fresh queue id to
 * the channel's frame and event queues and sets the device's play parameters. It hands each
 * dequeued frame to one of two handlers, chosen by the current action. It ends on the stop flag, a
 * source id change, an end-of-data event or 120000 ms without frames. Fragment searches run
 * separately through the device archive controller's asynchronous call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.IpDevices.Storage.Archive;
using Gardalor.NewArchive;
using Gardalor.IpDevices;


public class DvrArchiveProvider : ArchiveProviderBase
{
    /// <summary>
    /// Carries one run's parameters to its worker thread; each StartPlayback creates a new one, so
    /// an older thread only ever sees its own Stopped flag, and QueueId keys that run's attachment
    /// to the channel queues.
    /// </summary>
    private class PlaybackRequest
    {
        public double Speed;

        /// <summary>
        /// Null in find mode (FindVideoFrame), otherwise the play direction; passed unchanged to
        /// SetPlayParameters.
        /// </summary>
        public bool? Forward;
        public DateTime Time;
        public Guid QueueId;
        /// <summary>
        /// Worker of the previous request, which the new worker stops and joins before it clears
        /// and attaches the shared queues.
        /// </summary>
        public Thread PreviousThread;

        // set by service routines
        public volatile bool Stopped;
    }

    /// <summary>
    /// Both queues are shared by all runs and are cleared at the start and end of each run.
    /// </summary>
    private DependentFrameQueue _frameQueue;
    private DataQueue<CoreEvent> _dvrEventQueue;
    private RealTimeCameraChannel _dvrCameraChannel;
    /// <summary>
    /// Latest request; StopPlayback flags it and StartPlayback replaces it.
    /// </summary>
    private PlaybackRequest _currentRequest;
    private Thread _workThread;

    /// <summary>
    /// Reads _58yYZo2Z9iyRxfhS6Zad7vZN19D under the lock on _Hbm4v0AzyzJ6je4uTDGaRDevUNG; the
    /// worker reads it per frame, so a change made by Play, FindVideoFrame or Stop redirects the
    /// next frame.
    /// </summary>
    private ArchiveFrameReceiverAction CurrentAction
    {
        get { lock (_Hbm4v0AzyzJ6je4uTDGaRDevUNG) return _58yYZo2Z9iyRxfhS6Zad7vZN19D; }
    }

    /// <summary>
    /// The worker captures this at start and compares it on each delivery; any change ends the run.
    /// </summary>
    private Guid CurrentSourceId
    {
        get { lock (_Hbm4v0AzyzJ6je4uTDGaRDevUNG) return _b0JdCabBS5fJe7mGVuQve4JQSJN; }
    }

    /// <summary>
    /// Passed to SetPlayParameters on every run; Inexact unless the constructor is given another
    /// mode.
    /// </summary>
    DvrSearchMode _dvrSearchMode;

    public DvrArchiveProvider(
        Guid srcId,
        DvrSearchMode dvrSearchMode = DvrSearchMode.Inexact
    ) : base(srcId)
    {
        _frameQueue = new DependentFrameQueue(512, 5000, false);
        _dvrEventQueue = new DataQueue<CoreEvent>(512, false, false);

        _dvrSearchMode = dvrSearchMode;

        // If lookup or construction fails, the error is logged and _dvrCameraChannel stays null,
        // so Play, FindVideoFrame, FindFragments and Stop then do nothing.
        try
        {
            SecChannel chDef = ClientFacade.Config.ChannelsConfig.GetChannel(srcId);
            // A missing channel is turned into an exception so it reaches the same log path.
            if (chDef == null) throw new NullReferenceException("chDef");
            // Proxy-enabled channels get a proxy service built from the channel's connection and
            // sub-stream parameters; other channels get the host's camera service.
            _dvrCameraChannel = new RealTimeCameraChannel(true)
            {
                ChannelId = chDef.Id,
                ChDef = chDef,
                CameraService =
                    chDef.IsProxyEnabled ?
                        new ProxyCameraServiceProvider(chDef.ExtractConnectionParameters(), chDef.ExtractSubStreamParameters()) :
                        ApplicationHost.Host.ConstructCameraService(chDef),
                EventReceiver = new ServerEventReceiver(chDef.Id)
            };
            // Event processing starts once here and is stopped in Dispose.
            _dvrCameraChannel.StartEventsProcessing();
        }
        catch (Exception ex)
        {
            LogHost.LogException(
                ex,
                "usmatstdfsdfmk"
            );
        }
    }

    /// <summary>
    /// Flags the current run stopped and cancels any pending fragment search; used by Dispose.
    /// </summary>
    private void StopActivity()
    {
        StopPlayback();
        CancelFragmentsRequest();
    }

    /// <summary>
    /// Only sets the flag and does not wait. The worker notices it between frames or after its
    /// timed dequeue, and its finally block then detaches the queues.
    /// </summary>
    private void StopPlayback()
    {
        var ap = _currentRequest;
        if (ap != null)
        {
            ap.Stopped = true;
        }
    }

    /// <summary>
    /// Cancels and drops the handle stored by FindFragments; failures are logged, not thrown.
    /// </summary>
    private void CancelFragmentsRequest()
    {
        try
        {
            if (_bRzSYxcFTJsx8GFK00hHlpfnark != null)
            {
                _bRzSYxcFTJsx8GFK00hHlpfnark.Cancel();
                _bRzSYxcFTJsx8GFK00hHlpfnark = null;
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(
                ex,
                "yuuytjgdufddftsdsdsdm"
            );
        }
    }

    /// <summary>
    /// Stops the run and the fragment search before stopping channel event processing; the worker
    /// thread is not joined.
    /// </summary>
    public override void Dispose()
    {
        StopActivity();
        if (_dvrCameraChannel != null)
        {
            _dvrCameraChannel.StopEventsProcessing();
        }
        base.Dispose();
    }

    #region ArchiveProvider Members

    /// <summary>
    /// Flags any running request first, then starts a find-mode run with a null direction and
    /// AppHelpers.MaxRatio as speed.
    /// </summary>
    public override void FindVideoFrame(DateTime time)
    {
        StopPlayback();

        if (_dvrCameraChannel != null)
        {
            _58yYZo2Z9iyRxfhS6Zad7vZN19D = ArchiveFrameReceiverAction.Find;
            StartPlayback(null, AppHelpers.MaxRatio, time);
        }
    }

    /// <summary>
    /// Of the many parameters, only forward, speed and time are used.
    /// </summary>
    public override void Play(
        bool forward,
        double speed,
        bool readipButton,
        bool syncVideoPlayButton,
        int tickCount,
        DateTime? time = null,
        bool sparseStreamAsPossible = false,
        bool forceIFrame = false,
        bool forceI_Pframes = false,
        SearchTypes searchType = SearchTypes.Nearest
    )
    {
        StopPlayback();

        if (_dvrCameraChannel != null)
        {
            _58yYZo2Z9iyRxfhS6Zad7vZN19D = forward ?
                ArchiveFrameReceiverAction.PlayForward :
                ArchiveFrameReceiverAction.PlayBackward;

            // Without an explicit time, playback resumes from the timestamp of the last picture
            // frame the worker stored; the copy is disposed after reading.
            if (time == null)
            {
                using (var lf = this.LastFrameWithReqIdEx.GetObjectCopy())
                {
                    if (lf != null &&
                        lf.frame != null)
                    {
                        time = lf.frame.FrameWrapper.TimeStamp;
                    }
                }
            }
            // With neither a given time nor a stored frame, nothing starts, though the previous
            // run has already been flagged and the action changed.
            if (time == null)
            {
                return;
            }

            this.StartPlayback(forward, speed, time.Value);
        }
    }

    /// <summary>
    /// Publishes the new request before creating its thread, so a StopPlayback right after this
    /// flags the new run. The new thread gets the old one as PreviousThread and waits for it
    /// itself, so the caller does not block.
    /// </summary>
    private void StartPlayback(
        bool? forwardOrNull,
        double speed,
        DateTime time
    )
    {
        var threadData = _currentRequest = new PlaybackRequest
        {
            PreviousThread = _workThread,
            Speed = speed,
            Forward = forwardOrNull,
            Time = time,
            QueueId = Guid.NewGuid(),
        };

        // Background thread, so it won't keep the process alive.
        _workThread = new Thread(WorkFunc, AppHelpers.ThreadStackSize)
        {
            IsBackground = true,
            Name = "ArchiveProviderDvr WorkFunc",
            Priority = ThreadPriority.BelowNormal
        };

        _workThread.Start(threadData);
    }

    /// <summary>
    /// Reports no reverse support, though Play still passes a backward direction to the device.
    /// </summary>
    public override bool SupportsReversePlayback
    {
        get { return false; }
    }

    /// <summary>
    /// Does nothing, consistent with AllowGetNextFrames returning false.
    /// </summary>
    public override void RequestNextFrames(
        bool forward,
        double speed,
        bool readipButton,
        bool syncVideoPlayButton,
        int tickCount,
        int frameCount,
        SearchTypes searchType = SearchTypes.Nearest,
        DateTime? time = null,
        bool sparseStreamAsPossible = false,
        bool forceIFrame = false,
        bool forceI_Pframes = false
    )
    {
    }

    public override bool AllowGetNextFrames
    {
        get { return false; }
    }

    public override ReferencedFrame GetNextFrames(
        bool forward,
        double speed,
        bool readipButton,
        bool syncVideoPlayButton,
        int tickCount,
        int frameCount,
        Guid frameStoreId,
        SearchTypes searchType = SearchTypes.Nearest,
        DateTime? time = null,
        bool sparseStreamAsPossible = false,
        bool forceIFrame = false,
        bool forceI_Pframes = false
    )
    {
        // Always null, as frame-by-frame fetching is not offered.
        return null;
    }

    public override bool SupportsPlayback
    {
        get { return true; }
    }

    /// <summary>
    /// Starts the device query under the lock and keeps the returned handle so
    /// CancelFragmentsRequest can cancel it; results arrive in OnFragmentsReceived.
    /// </summary>
    public override void FindFragments(DateTime from, DateTime to)
    {
        lock (_Hbm4v0AzyzJ6je4uTDGaRDevUNG)
        {
            if (_dvrCameraChannel != null)
            {
                _bRzSYxcFTJsx8GFK00hHlpfnark = _dvrCameraChannel.CameraService.GetDeviceArchiveController().GetFragmentsAsync
                (
                    from,
                    to,
                    OnFragmentsReceived
                );
            }
        }
    }

    /// <summary>
    /// Turns each device fragment into a Normal VideoFragment whose start and end links use
    /// _QOXAPr6Y46eszkp63tx6WbZd46k with no index, then passes them on with the requested range; a
    /// null list is passed on as an empty list.
    /// </summary>
    void OnFragmentsReceived(
        DateTime from,
        DateTime to,
        List<ArchiveFragment> fragments
    )
    {
        var videoFragments = new List<VideoFragment>();
        if (fragments != null)
        {
            foreach (var fragment in fragments)
            {
                videoFragments.Add(new VideoFragment(
                    Guid.Empty,
                    new FrameLink(this._QOXAPr6Y46eszkp63tx6WbZd46k, fragment.StartTime, (long?)null),
                    new FrameLink(this._QOXAPr6Y46eszkp63tx6WbZd46k, fragment.EndTime, (long?)null),
                    FragmentTypes.Normal
                ));
            }
        }
        _4ocrzoPqx0zd0oSjaU5nTlveYnE(from, to, videoFragments);
    }

    /// <summary>
    /// Sets the action to Stop and flags the run only when a channel exists; any fragment search is
    /// left running.
    /// </summary>
    public override void Stop()
    {
        var rts = _dvrCameraChannel;

        try
        {
            if (rts != null)
            {
                _58yYZo2Z9iyRxfhS6Zad7vZN19D = ArchiveFrameReceiverAction.Stop;
                this.StopPlayback();
            }

        }
        catch (Exception ex)
        {
            LogHost.LogException(
                ex,
                "gdufddftsdsdsdm"
            );
        }
    }

    #endregion

    /// <summary>
    /// Runs one request. Each frame becomes a ReferencedFrame, and picture frames are also stored
    /// as the frame Play resumes from. While playing, frames go to _imGAc8MtSqw0wKkaFQqgTVcXQ74,
    /// and in every other action to _7zFdB5u4rY64qK7EViBWhTKaxh4.
    /// </summary>
    void WorkFunc(
        object param
    )
    {
        try
        {
            // Captured once; every later mismatch with CurrentSourceId ends the run without
            // delivering.
            var srcId = CurrentSourceId;

            var data = (PlaybackRequest)param;

            if (data.PreviousThread != null)
            {
                // The previous worker is stopped through AppHelpers.AbortThread and joined with
                // the _FR9QbVbRx1VcWctUt0ccvIBdEzK timeout before this run clears the shared
                // queues; the old run's finally detaches its own queue id.
                AppHelpers.AbortThread(data.PreviousThread);
                data.PreviousThread.Join(_FR9QbVbRx1VcWctUt0ccvIBdEzK);
            }

            int readTick;
            try
            {
                StartReceiving(data);
                // readTick marks the last frame arrival and drives the idle check below.
                readTick = Environment.TickCount;

                while (!data.Stopped)
                {
                    try
                    {
                        // Dequeue(10) bounds the wait for each pass; the inner loop then drains
                        // with the parameterless Dequeue until it returns null.
                        FrameRef fr = _frameQueue.Dequeue(10);
                        while (!data.Stopped && fr != null)
                        {
                            // Disposed at the end of each iteration, after the handler call.
                            using (var rcfre = new ReferencedFrame(
                                CurrentSourceId,
                                fr.FrameWrapper.FrameType,
                                fr,
                                new FrameLink(
                                    fr.SrcId,
                                    fr.FrameWrapper.TimeStamp,
                                    null
                                ),
                                null
                            ))
                            {
                                if (fr.FrameWrapper.FrameType == FrameTypes.Picture)
                                {
                                    LastFrameWithReqIdEx.SetObject(rcfre);
                                }

                                var action = CurrentAction;
                                // Checked after reading the action; a changed source ends the run
                                // before this frame is delivered.
                                if (srcId != CurrentSourceId)
                                {
                                    return;
                                }

                                if (action == ArchiveFrameReceiverAction.PlayForward ||
                                    action == ArchiveFrameReceiverAction.PlayBackward
                                )
                                {
                                    this._imGAc8MtSqw0wKkaFQqgTVcXQ74(rcfre);
                                }
                                else
                                {
                                    this._7zFdB5u4rY64qK7EViBWhTKaxh4(rcfre);
                                }
                            }

                            readTick = Environment.TickCount;
                            fr = _frameQueue.Dequeue();
                        }
                        if (data.Stopped)
                        {
                            return;
                        }
                        // Example: with readTick at 1000 and no frames until TickCount passes
                        // 121000, a frame with no data is delivered to the current action's
                        // handler and the run ends.
                        if (AppHelpers.IsTickIntervalElapsed(readTick, 120000))
                        {
                            var action = CurrentAction;
                            var rcfre = new ReferencedFrame(
                                CurrentSourceId,
                                FrameTypes.Picture,
                                null, null, null
                            );
                            if (srcId != CurrentSourceId)
                            {
                                return;
                            }

                            if (action == ArchiveFrameReceiverAction.PlayForward ||
                                action == ArchiveFrameReceiverAction.PlayBackward
                            )
                            {
                                this._imGAc8MtSqw0wKkaFQqgTVcXQ74(rcfre);
                            }
                            else
                            {
                                this._7zFdB5u4rY64qK7EViBWhTKaxh4(rcfre);
                            }
                            return;
                        }
                        {
                            // Drained after each pass, and any event other than end-of-data is
                            // discarded. End-of-data delivers a data-less frame built with true as
                            // its last argument and ends the run.
                            var evt = _dvrEventQueue.Dequeue();
                            while (evt != null)
                            {
                                if (evt.RawEvent is DevicelArchiveEndOfDataEvent)
                                {
                                    var rcfre = new ReferencedFrame(
                                        CurrentSourceId,
                                        FrameTypes.Picture,
                                        null, null, true
                                    );
                                    var action = CurrentAction;
                                    if (srcId != CurrentSourceId)
                                    {
                                        return;
                                    }

                                    if (action == ArchiveFrameReceiverAction.PlayForward ||
                                        action == ArchiveFrameReceiverAction.PlayBackward
                                    )
                                    {
                                        this._imGAc8MtSqw0wKkaFQqgTVcXQ74(rcfre);
                                    }
                                    else
                                    {
                                        this._7zFdB5u4rY64qK7EViBWhTKaxh4(rcfre);
                                    }
                                    return;
                                }
                                evt = _dvrEventQueue.Dequeue();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An error in one pass is logged and the loop continues while the request
                        // isn't stopped.
                        LogHost.LogException(
                            ex,
                            "dfinwemf kdsvd"
                        );
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the returns above, so this run's queue id is
                // detached and the shared queues cleared.
                StopReceiving(data);
            }
        }
        catch (Exception ex)
        {
            // Errors from waiting on the previous thread, or from StartReceiving after the finally
            // has run StopReceiving, end up here and are logged.
            LogHost.LogException(
                ex,
                "fjkfdkdfl,ldf"
            );
        }
    }

    /// <summary>
    /// Detaches by this request's own QueueId, stops Main-stream reception, then clears both
    /// queues.
    /// </summary>
    private void StopReceiving(
        PlaybackRequest request
    )
    {
        var frameQueueId = request.QueueId;
        _dvrCameraChannel.DetachEventQueue(frameQueueId);
        _dvrCameraChannel.DetachFrameQueue(ChannelStreamTypes.Main, frameQueueId);
        _dvrCameraChannel.StopReceivingFrames(ChannelStreamTypes.Main);

        ClearQueues();
    }

    private void ClearQueues()
    {
        _frameQueue.Clear();
        _dvrEventQueue.Clear();
    }

    /// <summary>
    /// Clears leftovers first, attaches both queues under the request's QueueId and sets the
    /// device's start time, search mode, direction and speed. Only then does it start Main-stream
    /// reception, so frames from the new position land in cleared queues.
    /// </summary>
    private void StartReceiving(
        PlaybackRequest request
    )
    {
        ClearQueues();

        var frameQueueId = request.QueueId;
        _dvrCameraChannel.AttachFrameQueue(ChannelStreamTypes.Main, frameQueueId, _frameQueue);
        _dvrCameraChannel.AttachEventQueue(frameQueueId, _dvrEventQueue);
        _dvrCameraChannel.CameraService.GetDeviceArchiveController().SetPlayParameters
        (
            request.Time,
            _dvrSearchMode,
            request.Forward,
            request.Speed
        );
        _dvrCameraChannel.StartReceivingFrames(ChannelStreamTypes.Main);
    }
}
