/*
 * Plays a DVR camera's device-side archive and searches its recorded fragments. FindVideoFrame and
 * Play each start a fresh worker thread with its own PlaybackContext. The worker first waits for
 * the previous worker to end, then attaches frame and event queues to the DVR channel under the
 * context's request id and drives playback on the device. Each frame it reads goes either to
 * playback or to the traverser buffer, depending on the current action. Stop, Dispose and a new
 * request end the worker by raising the context's abort flag, and the worker then detaches its
 * queues.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.CameraDevice;
using Gardalor.CameraDevice.Archive;
using Gardalor.Collections.Generic;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Storage.Archive;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using System;
using System.Collections.Generic;
using System.Threading;

public partial class DvrArchiveProvider : ArchiveProviderBase {
    /// <summary>
    /// Reads _action1 under _locker. The worker rereads it for every frame, so a change made by
    /// Find, Play or Stop takes effect on the next frame.
    /// </summary>
    private ArchiveFrameReceiverAction _action {
        get { lock (_locker) { return _action1; } }
    }

    /// <summary>
    /// Reads _reqId under _locker. The worker captures this at its start and compares it before
    /// each delivery, so a change in it makes the worker return.
    /// </summary>
    private Guid _actualReqId {
        get { lock (_locker) { return _reqId; } }
    }
    /// <summary>
    /// Stops the worker and the fragment search before the channel's event processing is stopped
    /// and the base is disposed.
    /// </summary>
    public override void Dispose() {
        Abort();
        if (_dvrCameraChannel != null)
            _dvrCameraChannel.StopEventsProcessing();
        base.Dispose();
    }

    /// <summary>
    /// Ends both background activities: the playback worker through its abort flag and the fragment
    /// search through its cancellation source.
    /// </summary>
    private void Abort() {
        ClearPlayParams();
        AbortFragmentsSearch();
    }

    /// <summary>
    /// Only flags the current context and does not wait. The worker notices the flag between
    /// frames, and the next worker joins the old thread itself.
    /// </summary>
    private void ClearPlayParams() {
        var wt = _FindWkr;
        if (wt != null)
            wt.abort = true;
    }

    /// <summary>
    /// Nulls the source after cancelling so a second call does nothing. Any failure is logged
    /// rather than thrown to the caller.
    /// </summary>
    private void AbortFragmentsSearch() {
        try {
            if (_searchFragmentsCts != null) {
                _searchFragmentsCts.Cancel();
                _searchFragmentsCts = null;
            }
        } catch (Exception xc) {
            LogHost.LogException(xc, "yuuytjgdufddftsdsdsdm");
        }
    }

    /// <summary>
    /// A find passes null as the direction and the default display scale as the speed. The frames
    /// it receives then go to ArchiveTraverserRecToBuffer, not to playback.
    /// </summary>
    public override void FindVideoFrame(DateTime date) {
        ClearPlayParams();
        if (_dvrCameraChannel != null) {
            _action1 = ArchiveFrameReceiverAction.Find;
            WorkFunc(null, DisplayConstants.DefaultScale, date);
        }
    }

    /// <summary>
    /// The old worker is flagged before the action changes, so it cannot keep delivering frames
    /// under the new action.
    /// </summary>
    public override void Play(bool forward, double speed, bool keyFramesOnly, bool onCameraDetailsPicture, int frameCount, DateTime? timeStamp = null, bool needReceiveAllSearchedFrames = false, bool passThroughProvider = false, bool transferPreBuffers = false, SearchTypes searchType = SearchTypes.Nearest) {
        ClearPlayParams();
        if (_dvrCameraChannel != null) {
            _action1 = forward ? ArchiveFrameReceiverAction.PlayForward : ArchiveFrameReceiverAction.PlayBackward;

            // With no time given, playback resumes from the last picture frame the worker stored
            // in LastFrameWithReqIdEx.
            if (timeStamp == null) {
                using (var ftra = LastFrameWithReqIdEx.GetObjectCopy()) {
                    if (ftra != null && ftra.frame != null)
                        timeStamp = ftra.frame.FrameWrapper.TimeStamp;
                }
            }

            // If there is neither a given time nor a stored picture, nothing starts. The old
            // worker has already been flagged to abort.
            if (timeStamp == null) {
                return;
            }
            WorkFunc(forward, speed, timeStamp.Value);
        }
    }

    /// <summary>
    /// The new context keeps the previous thread so the new worker can wait for it to finish. Each
    /// call gets a fresh request id, which is used to attach and later detach that worker's queues.
    /// </summary>
    private void WorkFunc(bool? forward, double speed, DateTime timeStamp) {
        _FindWkr = new PlaybackContext {
            thread = _workThread,
            speed = speed,
            forward = forward,
            timeStamp = timeStamp,
            reqId = Guid.NewGuid(),
        };
        _workThread = ThreadUtils.CreateThread(WorkerLoop, "ArchiveProviderDvr WorkFunc", ThreadPriority.BelowNormal);
        _workThread.Start(_FindWkr);
    }

    /// <summary>
    /// Speed changes and frame stepping are not supported; RequestNextFrames does nothing and
    /// GetNextFrames returns null, so frames arrive only through the worker thread.
    /// </summary>
    public override bool SupportsSpeedChange {
        get { return false; }
    }

    public override void RequestNextFrames(bool forward, double speed, bool keyFramesOnly, bool onCameraDetailsPicture, int num, int frameCount, SearchTypes searchType = SearchTypes.Nearest, DateTime? timeStamp = null, bool needReceiveAllSearchedFrames = false, bool passThroughProvider = false, bool transferPreBuffers = false) {
        return;
    }

    public override bool SupportsFrameStepping {
        get { return false; }
    }

    public override ArchiveFrameItem GetNextFrames(bool forward, double speed, bool keyFramesOnly, bool onCameraDetailsPicture, int num, int frameCount, Guid reqestId, SearchTypes searchType = SearchTypes.Nearest, DateTime? timeStamp = null, bool needReceiveAllSearchedFrames = false, bool passThroughProvider = false, bool transferPreBuffers = false) {
        return null;
    }

    public override bool IsLive {
        get { return true; }
    }

    /// <summary>
    /// Stores the returned cancellation source under _locker so AbortFragmentsSearch can cancel the
    /// search. Results come back through FragmentsReceived.
    /// </summary>
    public override void FindFragments(DateTime from, DateTime to) {
        lock (_locker) {
            if (_dvrCameraChannel != null) {
                _searchFragmentsCts = _dvrCameraChannel.CameraService.GetDeviceArchiveController().GetFragmentsAsync(from, to, FragmentsReceived);
            }
        }
    }

    /// <summary>
    /// Maps each device fragment to a Normal VideoFragment whose start and end links point at this
    /// camera. A null list is raised as an empty list.
    /// </summary>
    void FragmentsReceived(DateTime start, DateTime end, List<ArchiveFragment> fragments) {
        var frgms = new List<VideoFragment>();
        if (fragments != null) {
            foreach (var it in fragments) {
                frgms.Add(new VideoFragment(Guid.Empty, new FrameLink(_cameraId, it.StartTime, null), new FrameLink(_cameraId, it.EndTime, null), Gardalor.NewArchive.FragmentTypes.Normal));
            }
        }
        RaiseFragmentsReceived(start, end, frgms);
    }

    /// <summary>
    /// Sets the Stop action and aborts the worker. It does not cancel a running fragment search.
    /// </summary>
    public override void Stop() {
        try {
            if (_dvrCameraChannel != null) {
                _action1 = ArchiveFrameReceiverAction.Stop;
                ClearPlayParams();
            }
        } catch (Exception ec) {
            LogHost.LogException(ec, "gdufddftsdsdsdm");
        }
    }

    /// <summary>
    /// Runs on the thread created by WorkFunc and receives that call's PlaybackContext. Every exit
    /// path passes through the finally block, which detaches the queues.
    /// </summary>
    void WorkerLoop(object _cef) {
        try {

            var actualReqId = _actualReqId;

            var ush = (PlaybackContext)_cef;
            // Waits for the previous worker to stop so two workers never share the queues. The
            // wait is bounded by AllocatedTime.
            if (ush.thread != null) {
                ThreadUtils.SleepInterruptAndAbort(ush.thread);
                ush.thread.Join(AllocatedTime);
            }

            // Records when a frame last arrived; the idle timeout below is measured from this
            // value.
            var swNeedPlay = Environment.TickCount;
            try {
                ArchiveTraverserSetParams(ush);

                while (!ush.abort) {

                    try {

                        // The inner loop drains the frame queue until it returns null or abort is
                        // set.
                        var cf = _dvrFrameQueue.Dequeue(10);
                        while (!ush.abort && cf != null) {
                            using (var zh = new ArchiveFrameItem(this._actualReqId, cf.FrameWrapper.FrameType, cf, new FrameLink(cf.SrcId, cf.FrameWrapper.TimeStamp, null), null)) {

                                // Only picture frames are stored, because Play uses the stored
                                // frame's timestamp to resume.
                                if (cf.FrameWrapper.FrameType == FrameTypes.Picture)
                                    LastFrameWithReqIdEx.SetObject(zh);

                                var hf = _action;
                                if (actualReqId != this._actualReqId) //проверка на необходимость продолжения выполнения метода, т.к. мог происходить сдвиг таймлайна
                                    return;
                                else if (hf == ArchiveFrameReceiverAction.PlayForward || hf == ArchiveFrameReceiverAction.PlayBackward)
                                    ProcessPlaybackFrame(zh);
                                else
                                    ArchiveTraverserRecToBuffer(zh);
                            }
                            // Resets the idle timer after each delivered frame.
                            swNeedPlay = Environment.TickCount;
                            cf = _dvrFrameQueue.Dequeue();
                        }

                        if (ush.abort)
                            return;

                        // After 120000 TickCount units with no frame, one empty picture item is
                        // sent to the current consumer and the worker ends.
                        if (TimeUtils.IsTimeOver(swNeedPlay, 120000d)) {
                            Gardalor.Archiving.ArchiveFrameReceiverAction hf = _action;
                            var xh = new ArchiveFrameItem(this._actualReqId, FrameTypes.Picture, null, null, null);
                            if (actualReqId != this._actualReqId) //проверка на необходимость продолжения выполнения метода, т.к. мог происходить сдвиг таймлайна
                                return;
                            else if (hf == ArchiveFrameReceiverAction.PlayForward || hf == ArchiveFrameReceiverAction.PlayBackward)
                                ProcessPlaybackFrame(xh);
                            else
                                ArchiveTraverserRecToBuffer(xh);
                            return;
                        }
                        // Events other than end-of-data are dequeued and dropped.
                        Gardalor.RealTimeFrameProviding.CoreEvent ctr;
                        while ((ctr = _dvrEventQueue.Dequeue()) != null) {
                            if (ctr.RawEvent is Gardalor.RealTimeFrameProviding.DevicelArchiveEndOfDataEvent) {
                                // End of data is signalled by an item with no frame and true as
                                // its last argument, after which the worker ends.
                                var xh = new ArchiveFrameItem(this._actualReqId, FrameTypes.Picture, null, null, true);
                                Gardalor.Archiving.ArchiveFrameReceiverAction hf = _action;
                                if (actualReqId != _actualReqId)//проверка на необходимость продолжения выполнения метода, т.к. мог происходить сдвиг таймлайна
                                    return;
                                else if (hf == ArchiveFrameReceiverAction.PlayForward || hf == ArchiveFrameReceiverAction.PlayBackward)
                                    ProcessPlaybackFrame(xh);
                                else
                                    ArchiveTraverserRecToBuffer(xh);
                                return;
                            }
                        }
                    } catch (Exception er) {
                        // An error in one pass is logged and the loop continues until abort is
                        // set.
                        LogHost.LogException(er, "dfinwemf kdsvd");
                    }
                }
            } finally {
                ReceiveFrameInfoTerminate(ush);
            }
        } catch (Exception er) {
            LogHost.LogException(er, "fjkfdkdfl,ldf");
        }
    }

    /// <summary>
    /// Detaches with the same request id used in ArchiveTraverserSetParams, stops the archive
    /// stream, and empties the queues so a later worker does not see stale data.
    /// </summary>
    void ReceiveFrameInfoTerminate(PlaybackContext ad) {
        var requestId = ad.reqId;
        _dvrCameraChannel.DetachEventQueue(requestId);
        _dvrCameraChannel.DetachFrameQueue(ChannelStreamTypes.ArchiveVideoStream, requestId);
        _dvrCameraChannel.StopReceivingFrames(ChannelStreamTypes.ArchiveVideoStream);
        ClearQueues();
    }

    void ClearQueues() {
        _dvrFrameQueue.Clear();
        _dvrEventQueue.Clear();
    }

    /// <summary>
    /// Clears leftovers and attaches the queues before the play parameters are set and receiving
    /// starts, so frames arriving right after the start already have a queue. For a find,
    /// ad.forward is null.
    /// </summary>
    void ArchiveTraverserSetParams(PlaybackContext ad) {
        ClearQueues();
        var requestId = ad.reqId;
        _dvrCameraChannel.AttachFrameQueue(ChannelStreamTypes.ArchiveVideoStream, requestId, _dvrFrameQueue);
        _dvrCameraChannel.AttachEventQueue(requestId, (IQueueWriter<CoreEvent>)_dvrEventQueue);

        _dvrCameraChannel.CameraService.GetDeviceArchiveController().SetPlayParameters(ad.timeStamp, _dvrSearchMode, ad.forward, ad.speed);
        _dvrCameraChannel.StartReceivingFrames(ChannelStreamTypes.ArchiveVideoStream);
    }

    private partial class PlaybackContext {
    }
}
