/*
 * Plays a DVR camera's archive by running one background worker per Play or FindVideoFrame
 * request. Each request builds new ArchiveParameters with a fresh queue id and a reference to the
 * previous worker. The new worker first stops and joins that previous worker. It then attaches its
 * own frame and event queues to the channel, sets the device's playback parameters and starts
 * frame reception. It delivers or drops each dequeued frame according to the current frameReceiver
 * action. It ends on stop, cancellation, a session id change, end-of-archive or two idle minutes,
 * and then detaches its queues. Fragment searches run separately through an asynchronous
 * controller callback.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Storage.Archive;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

// ReSharper disable once CheckNamespace
public partial class DvrArchiveProvider : ArchivePlayerBase
{
    #region properties
    /// <summary>
    /// The worker re-reads this for every frame, so a Stop or Find issued during playback turns
    /// later frames from delivered into dropped.
    /// </summary>
    private ArchiveFrameReceiverAction ArchiveFrameReceiverAction
    {
        get { lock (stateLock) return frameReceiver; }
    }

    /// <summary>
    /// The worker captures this once at start and compares it before raising each frame; a mismatch
    /// means the worker is no longer current and it exits.
    /// </summary>
    private Guid LastActionFramesThreadGuid
    {
        get { lock (stateLock) return SessionId; }
    }
    #endregion

    #region public
    /// <summary>
    /// Освобождение ресурсов
    /// </summary>
    public override void Dispose()
    {
        // Playback and the fragment request are stopped before the channel's event processing and
        // the base resources are torn down.
        StopWork();

        _dvrCameraChannel?.StopEventsProcessing();

        base.Dispose();
    }
    /// <summary>
    /// Останавливает воспроизведение видео и запрос фрагментов
    /// </summary>
    private void StopWork()
    {
        StopPreviousWorkThread();

        StopPlayWorkThread();
    }

    /// <summary>
    /// Останавливает текущую задачу, если запущена
    /// </summary>
    private void StopPreviousWorkThread()
    {
        // Copying to a local makes the null check and the IsStopped write apply to the same
        // parameters object even if the field is replaced meanwhile.
        var playParameters = _currentPlayParameters;
        if (playParameters != null)
            playParameters.IsStopped = true;
    }

    /// <summary>
    /// Отменяет запрос фрагментов, если запущен
    /// </summary>
    private void StopPlayWorkThread()
    {
        try
        {
            // The source is nulled after Cancel, so a second call does nothing; any exception is
            // logged rather than thrown out of Stop or Dispose.
            if (_cancellationTokenGetFragments != null)
            {
                _cancellationTokenGetFragments.Cancel();
                _cancellationTokenGetFragments = null;
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "yuuytjgdufddftsdsdsdm");
        }
    }

    /// <summary>
    /// Ищет видеокадр в указанное время 
    /// </summary>
    public override void FindVideoFrame(DateTime dt)
    {
        StopPreviousWorkThread();

        if (_dvrCameraChannel == null) return;

        // Find is neither play action, so every frame the worker dequeues is raised through
        // RaiseFrameDropped rather than RaiseFrameDelivered.
        frameReceiver = ArchiveFrameReceiverAction.Find;

        // A null direction is passed on to the device's SetPlayParameters, and the default scale
        // is used as the speed.
        PlayVideo(null, FrameProcessingDefaults.DefaultScale, dt);
    }

    /// <summary>
    /// Начинает или продолжает воспроизведение видео 
    /// </summary>
    public override void Play(bool playForward, double speed, bool jumpIFrame, bool isSearching,
        int deepLevel, DateTime? dt = null, bool needSetNeartestValue = false,
        bool isDateSourceManagerArchive = false, bool notUseFramesRowset = false, SearchTypes searchType = SearchTypes.Nearest)
    {
        StopPreviousWorkThread();

        if (_dvrCameraChannel == null) return;

        frameReceiver = playForward
            ? ArchiveFrameReceiverAction.PlayForward
            : ArchiveFrameReceiverAction.PlayBackward;

        // With no time given, playback resumes from the timestamp of the last Picture frame the
        // worker stored.
        if (dt == null)
        {
            using (var lfwri = LastFrameWithReqIdEx.GetObjectCopy())
                if ((lfwri != null) && (lfwri.frame != null))
                    dt = lfwri.frame.FrameWrapper.TimeStamp;
        }

        // The previous worker has already been flagged to stop, so returning here leaves nothing
        // playing.
        if (dt == null) return;

        PlayVideo(playForward, speed, dt.Value);
    }
    #endregion

    #region private methods

    private void PlayVideo(bool? playForward, double speed, DateTime dt)
    {
        // The new worker, not the caller, stops and joins PreviousWorkThread, so the caller never
        // blocks. The fresh QueueId keeps this worker's attach and detach separate from the old
        // worker's.
        _currentPlayParameters = new ArchiveParameters()//пишем все нужные параметры
        {
            PreviousWorkThread = _currentWorkThread,
            Speed = speed,
            PlayForward = playForward,
            StartTime = dt,
            QueueId = Guid.NewGuid()
        };
        _currentWorkThread = ThreadWrapper.RunWithParameter(_currentPlayParameters, new ThreadWorkFunc(WorkFunc),
            "ArchiveProviderDvr WorkFunc", ThreadPriority.BelowNormal); // запускаем поток
    }

    #endregion

    public override bool SupportsPause => false;

    #region RequestNextFrames

    /// <summary>
    /// Frames are pushed by the worker thread through events, so pull-style requests do nothing
    /// here.
    /// </summary>
    public override void RequestNextFrames(
        bool playForward, double speed, bool jumpIFrame, bool isSearching,
        int portionsCount, int priority, SearchTypes searchType = SearchTypes.Nearest, DateTime? dt = null,
        bool needSetNearest = false,
        bool isDateSourceManagerArchive = false,
        bool notUseFramesRowSet = false)
    {
    }

    public override bool SupportsReverse => false;
    #endregion

    #region GetNextFrames

    /// <summary>
    /// Always returns null, because this provider supplies frames only through its delivered and
    /// dropped events.
    /// </summary>
    public override FrameRequestDataWithLink GetNextFrames(
        bool playForward, double speed, bool jumpIFrame, bool isSearching,
        int portionsCount, int montageFrameGroupCount, Guid reqId, SearchTypes searchType = SearchTypes.Nearest,
        DateTime? dt = null,
        bool needSetNeartestValue = false,
        bool isDateSourceManagerArchive = false,
        bool notUseFramesRowset = false)
    {
        return null;
    }

    public override bool SupportsSeek => true;
    #endregion



    #region FindFragments

    public override void FindFragments(DateTime start, DateTime end)
    {
        // The token is stored so StopPlayWorkThread can cancel the pending fragment request.
        lock (stateLock)
            if (_dvrCameraChannel != null)
                _cancellationTokenGetFragments = _dvrCameraChannel.CameraService.GetDeviceArchiveController()
                    .GetFragmentsAsync(start, end, FragmentResultAsync);
    }

    /// <summary>
    /// Device fragments become VideoFragments with an empty id and links on this provider's
    /// sourceId. A null result still raises FragmentsFound, with an empty list.
    /// </summary>
    private void FragmentResultAsync(DateTime start, DateTime end, List<ArchiveFragment> fragments)
    {
        var list = new List<VideoFragment>();
        if (fragments != null)
            list.AddRange(
                fragments.Select(fragment =>
                    new VideoFragment(Guid.Empty,
                        new FrameLink(sourceId, fragment.StartTime),
                        new FrameLink(sourceId, fragment.EndTime))));

        RaiseFragmentsFound(start, end, list);
    }
    #endregion




    #region Stop
    public override void Stop()
    {
        try
        {
            if (_dvrCameraChannel != null)
            {
                // The action is set before the flag, so frames dequeued before the worker notices
                // IsStopped are dropped, not delivered.
                frameReceiver = ArchiveFrameReceiverAction.Stop;
                StopPreviousWorkThread();
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "gdufddftsdsdsdm");
        }
    }

    #endregion




    #region чтение с потоков и отправка дальше 

    /// <summary> 
    /// Тело потока 
    /// </summary> 
    private void WorkFunc(ThreadArgs threadArgs)
    {
        try
        {
            var cancellationToken = threadArgs.CancellationToken;
            var reqId = LastActionFramesThreadGuid;
            var arParam = (ArchiveParameters)threadArgs.Parameter;

            // Waiting for the old worker lets its finally block detach its queues and clear the
            // shared queues before this worker attaches to them. The wait is limited to
            // WaitForStopThreadTimeoutMs.
            if (arParam.PreviousWorkThread != null)
            {
                arParam.PreviousWorkThread.InterruptAndStop();
                arParam.PreviousWorkThread.Join(WaitForStopThreadTimeoutMs);
            }

            // This idle timer is reset after every frame and feeds the two-minute timeout below.
            var lastTimestamp = Environment.TickCount;

            try
            {
                // Setup sits inside the try, so the finally detaches the queues even if attaching
                // or starting reception throws.
                SetCurrentPlayIfIsModeOfArchive(arParam);
                while (!cancellationToken.IsCancellationRequested && !arParam.IsStopped)
                    try
                    {
                        //пробегаемся по имеющимся кадрам в очереди кадров и событий
                        for (var frame = _frameQueue.Dequeue(10); !cancellationToken.IsCancellationRequested && !arParam.IsStopped && frame != null; frame = _frameQueue.Dequeue())
                        {
                            // Each frame is wrapped with the current session id and a link made of
                            // its source id and timestamp.
                            var lFrameWithReqIdEx = new FrameRequestDataWithLink(LastActionFramesThreadGuid, frame.FrameWrapper.FrameType, frame, new FrameLink(frame.SrcId, frame.FrameWrapper.TimeStamp));

                            try
                            {
                                // Only Picture frames become the resume point that Play uses when
                                // it is called without a time.
                                if (frame.FrameWrapper.FrameType == FrameTypes.Picture)
                                    LastFrameWithReqIdEx.SetObject(lFrameWithReqIdEx);

                                var action = ArchiveFrameReceiverAction; // атомарно скопировали value

                                // Returning here still runs the finally, so a superseded worker
                                // cleans up its own queue registrations.
                                if (reqId != LastActionFramesThreadGuid)                            // выполняем краткую проверкуидентификатора потока 
                                    return;                                                         // работа потока прерывается если он не актуален 

                                if (action == ArchiveFrameReceiverAction.PlayForward || action == ArchiveFrameReceiverAction.PlayBackward)
                                    RaiseFrameDelivered(lFrameWithReqIdEx);
                                else
                                    RaiseFrameDropped(lFrameWithReqIdEx);
                            }
                            finally
                            {
                                // The wrapper is disposed as soon as the event returns, so
                                // handlers can use it only during the call.
                                if (lFrameWithReqIdEx != null)
                                    ((IDisposable)lFrameWithReqIdEx).Dispose();
                            }

                            lastTimestamp = Environment.TickCount;
                        }

                        if (arParam.IsStopped)
                            return;

                        // For example, if the last frame arrived at tick T and nothing has arrived
                        // by T+120000 ms, a frame with no image is raised. The break then ends the
                        // worker.
                        if (DateTimeExtensions2.IsTickTimeOver(lastTimestamp, 120000d))
                        {
                            var actionS = ArchiveFrameReceiverAction;
                            var lFrameWithReqIdExS = new FrameRequestDataWithLink(LastActionFramesThreadGuid, FrameTypes.Picture, null, null);

                            if (reqId != LastActionFramesThreadGuid)                            // выполняем краткую проверкуидентификатора потока 
                                return;                                                         // работа потока прерывается если он не актуален 

                            if (actionS == ArchiveFrameReceiverAction.PlayForward || actionS == ArchiveFrameReceiverAction.PlayBackward)
                                RaiseFrameDelivered(lFrameWithReqIdExS); // отправляем кадр с пустым изображением 
                            else
                                RaiseFrameDropped(lFrameWithReqIdExS);
                            break;
                        }

                        //пытаемся получить элемент из очереди событий
                        CoreEvent itemEvent;
                        // The event queue is drained after each pass. Any event other than
                        // end-of-data is consumed and ignored.
                        while (!cancellationToken.IsCancellationRequested &&
                               ((itemEvent = _dvrEventQueue.Dequeue()) != null))
                        {
                            //в случае если пришло событие "окончание архива" выдаем кадр с признаком конца архива
                            if (itemEvent.RawEvent is DevicelArchiveEndOfDataEvent)
                            {
                                // The trailing true flags this imageless frame as the end of the
                                // archive. The worker returns right after raising it.
                                var lFrameWithReqIdExE = new FrameRequestDataWithLink(LastActionFramesThreadGuid, FrameTypes.Picture, null, null, true);
                                var actionSE = ArchiveFrameReceiverAction;

                                if (reqId != LastActionFramesThreadGuid)                            // выполняем краткую проверкуидентификатора потока 
                                    return;                                                         // работа потока прерывается если он не актуален 

                                if (actionSE == ArchiveFrameReceiverAction.PlayForward || actionSE == ArchiveFrameReceiverAction.PlayBackward)
                                    RaiseFrameDelivered(lFrameWithReqIdExE);
                                else
                                    RaiseFrameDropped(lFrameWithReqIdExE);

                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception in one pass is logged and the loop continues, unless
                        // cancellation or the stop flag has been set.
                        LogHost.LogException(ex, "dfinwemf kdsvd");
                    }
            }
            finally
            {
                CleareCurrentPlay(arParam);
            }
        }
        #region catch
        catch (Exception ex)
        {
            LogHost.LogException(ex, "fjkfdkdfl,ldf");
        }
        #endregion
    }

    /// <summary>
    /// Detaches with the same QueueId used at attach, stops reception, and empties both queues so
    /// no stale frames reach the next worker.
    /// </summary>
    private void CleareCurrentPlay(ArchiveParameters arParam)
    {
        var attachQueueGuid = arParam.QueueId;

        _dvrCameraChannel.DetachEventQueue(attachQueueGuid);
        _dvrCameraChannel.DetachFrameQueue(ChannelStreamTypes.ForProcessingInDll, attachQueueGuid);
        _dvrCameraChannel.StopReceivingFrames(ChannelStreamTypes.ForProcessingInDll);

        Refresh();
    }

    private void Refresh()
    {
        _frameQueue.Clear();
        _dvrEventQueue.Clear();
    }

    /// <summary>
    /// Установка параметров проигрывания
    /// </summary>
    private void SetCurrentPlayIfIsModeOfArchive(ArchiveParameters arParam)
    {
        // The queues are cleared before attaching, so frames left from an earlier session are not
        // replayed.
        Refresh();

        var attachQueueGuid = arParam.QueueId;
        _dvrCameraChannel.AttachFrameQueue(ChannelStreamTypes.ForProcessingInDll, attachQueueGuid, _frameQueue);
        _dvrCameraChannel.AttachEventQueue(attachQueueGuid, (IQueueWriter<CoreEvent>)_dvrEventQueue);
        
        // Passes the start time, the provider's search mode, the direction (null for Find) and the
        // speed to the device's archive controller.
        _dvrCameraChannel.CameraService.GetDeviceArchiveController()
            .SetPlayParameters(arParam.StartTime, _dvrSearchMode, arParam.PlayForward,
                arParam.Speed);

        // Reception starts last, so the first frames arrive into queues that are already attached.
        _dvrCameraChannel.StartReceivingFrames(ChannelStreamTypes.ForProcessingInDll);
    }


    #endregion

    private partial class ArchiveParameters
    {
    }
}
