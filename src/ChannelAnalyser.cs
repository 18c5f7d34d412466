/*
 * Builds and runs the analysis pipeline for one channel. The static CreateAnalyser factory works
 * out the server role and creates the plugin analysts, archive writer queues and external
 * synchronizers. It then wires a StreamGettersHandler and a MotionAnalysisChannel around the new
 * instance. StartCalc starts a worker thread running RunChannelAnalysis, which loops once per poll
 * interval: it drives archiving control, pulls a frame scope from the video analytics client when
 * one is set, ticks the sound detector, synchronizes external archives and passes the frame to
 * motion analysis. The _DoShutdown flag is shared between that worker and Shutdown, KillNow and
 * Dispose. When the loop sees the flag, it ends through AnalyserStopped, which calls Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

/// <summary>
/// Instances only come from CreateAnalyser, because the private constructor leaves
/// _StreamGettersHandler and _FramesSequence unassigned, and FrameSource, Processor,
/// SoundFrameQueue, EventQueue and ConsecutiveNullFrames dereference them.
/// </summary>
public class ChannelAnalyser : IRecordingScheduler
{
    /// <summary>
    /// Sets the length of each loop pass. It is passed to CreateScope as its timeout, or slept
    /// directly when there is no analytics client, so it bounds how long the loop takes to notice a
    /// shutdown request.
    /// </summary>
    public const int PollTimeoutMs = 100;

    public static int InstanceCounter;
    public static int ReinitCounter;
    public readonly ArchiveSettings Parameters;
    /// <summary>
    /// Holds the sound level state that TickAudioDetector reads to decide between alert and update
    /// events. It is disposed in Dispose.
    /// </summary>
    public readonly FrameMonitor SoundState;
    public readonly ChannelCounter PerfCounter;

    private readonly ChannelEventForwarder _FramesEventGenerator;
    private readonly ExternalSyncHelper _ExternalArchiveSyncsAdapter;

    private readonly ServerRole _ServerRoleForChannel;
    private readonly string _ChannelIdentStr;
    private readonly string _ChannelInfo;
    private ThreadWrapper _WorkerThread;
    private StreamGettersHandler _StreamGettersHandler;
    private MotionAnalysisChannel _FramesSequence;
    /// <summary>
    /// Volatile because Shutdown, KillNow and Dispose write it on caller threads while the worker
    /// reads it on every pass. StartCalc resets it to false before it starts a new worker.
    /// </summary>
    private volatile bool _DoShutdown;
    /// <summary>
    /// Lets Dispose run only once. It is set before cleanup, so the nested call from
    /// AnalyserStopped or a later finalizer call returns at once.
    /// </summary>
    private volatile bool _IsShuttedDown;
    /// <summary>
    /// While set, the worker loop idles in 300 ms sleeps instead of analysing. The next StartCalc
    /// consumes the flag and returns without starting a thread.
    /// </summary>
    private volatile bool _cancelKillingForChannelInTest;

    private readonly List<VideoAnalyst> _videoAnalysts;
    private readonly Dictionary<Guid, BaseVideoAnalyst> _baseAnalystsByAnalystId;
    private IScopeProvider _videoAnalyticsClient;

    public readonly Guid InstanceId = Guid.NewGuid();
    public readonly Guid SessionId = Guid.NewGuid();

    /// <summary>
    /// Only stores collaborators and builds identity strings. The "N" format writes the channel
    /// Guid as 32 hex digits without hyphens, and this text becomes part of the worker thread's
    /// name.
    /// </summary>
    private ChannelAnalyser(SecChannel chDef, ArchiveSettings parameters, List<VideoAnalyst> enabledAnalysts,
        ExternalSyncHelper externalArchiveSyncsAdapter, ChannelEventForwarder eventGenerator,
        ChannelCounter analyserPerformanceCounter, ServerRole serverRole,
        Dictionary<Guid, BaseVideoAnalyst> baseAnalystsByAnalystId)
    {
        SoundState = new FrameMonitor();
        Parameters = parameters;
        _ExternalArchiveSyncsAdapter = externalArchiveSyncsAdapter;
        _FramesEventGenerator = eventGenerator;
        PerfCounter = analyserPerformanceCounter;
        _ChannelIdentStr = "Channel Analyser, srcId=" + string.Format("{0:N}", chDef.Id);
        _ChannelInfo = chDef.Ip + " " + chDef.DevModelName;
        _ServerRoleForChannel = serverRole;
        _videoAnalysts = enabledAnalysts;
        _baseAnalystsByAnalystId = baseAnalystsByAnalystId;
    }

    /// <summary>
    /// Runs Dispose if it was never called, and logs any exception so that nothing escapes the
    /// finalizer thread. Dispose calls GC.SuppressFinalize, so after an explicit Dispose this does
    /// not run.
    /// </summary>
    ~ChannelAnalyser()
    {
        try
        {
            Dispose();
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "");
        }
    }

    public List<VideoAnalyst> VideoAnalysts
    {
        get { return _videoAnalysts; }
    }

    public Dictionary<Guid, BaseVideoAnalyst> BaseAnalysts
    {
        get { return _baseAnalystsByAnalystId; }
    }

    public IArchiveVideoSource FrameSource
    {
        get { return _StreamGettersHandler.FrameRouter; }
    }

    public IRecordingController Processor
    {
        get { return _StreamGettersHandler; }
    }

    public IScopeProvider VideoAnalyticsClient
    {
        get { return _videoAnalyticsClient; }
        set { _videoAnalyticsClient = value; }
    }

    public SoundQueue SoundFrameQueue
    {
        get { return _StreamGettersHandler.SoundFrameQueue; }
    }

    public DataQueue<CoreEvent> EventQueue
    {
        get { return _StreamGettersHandler.EventQueue; }
    }

    /// <summary>
    /// Static value read from MotionAnalysisChannel's shared counter, so it is not specific to this
    /// instance.
    /// </summary>
    public static int AnalysisFrameCount
    {
        get { return MotionAnalysisChannel.TotalProcessedFrames; }
    }

    public int ConsecutiveNullFrames
    {
        get { return _FramesSequence.ConsecutiveNullFrames; }
    }

    public event Action Released;

    /// <summary>
    ///     Создание анализатора по определению каналов
    /// </summary>
    /// <param name="chDef">Конфигурационные данные по каналу</param>
    /// <param name="savedState">Сохранённое состояние активированных инициаторов записи</param>
    /// <param name="eventReceiver">событие о переходе канала в новое состояние</param>
    /// <param name="channelsConfigReader">Конфигурация каналов</param>
    /// <param name="isVideoAnalyticsServer">
    ///     Является ли данный сервер - сервером видеоаналитики
    /// </param>
    public static ChannelAnalyser CreateAnalyser(SecChannel chDef, ChannelAnalyserState savedState,
        IEventArchiveWriter archiveWriter, IArchiveSynchronizerFactory archiveSynchronizing, ServerEventReceiver eventReceiver,
        bool isReserved, IReplicationArchiveProvider replicationArchiveProvider, IPluginAnalystToolSet analystToolSet,
        IMultiServerConfigReader multiServerConfigReader, IChannelsConfigReader channelsConfigReader,
        bool isVideoAnalyticsServer)
    {
        // Built from the channel's zones; MotionAnalysisChannel is the only component that
        // receives it.
        var motionDetector = CreateMotionDetector(chDef);
        var frameEvGtr = new ChannelEventForwarder(eventReceiver, chDef.Id);
        var isAnyAnalystAttached = chDef.IsAttachedAnyAnalyst();

        // True when exactly one analyst is attached and it has this one fixed Guid. In that case
        // isTestAttached is false, so that lone analyst does not by itself cause analysts to be
        // created.
        var isOnlyTestAnalystAttached = chDef.AttachedAnalysts.Count == 1 &&
                                        chDef.AttachedAnalysts[0].Equals(new Guid("A20F7DEA-F95E-4259-854D-85A2CC3D63D2"));
        var isTestAttached = isAnyAnalystAttached && !isOnlyTestAnalystAttached;

        var serverRole = DetermineServerRole(chDef, isVideoAnalyticsServer, channelsConfigReader);

        // Server-side motion analysts are needed only when the channel's motion detector is on and
        // the camera's own detection is off. For example, if both are enabled this gives false.
        var isMdAnalystsShouldBeCreated = chDef.IsMotionDetectorEnabled && !chDef.IsCamMDEnabled;

        // Reserved channels never get analysts. Creation is also skipped while the configurator
        // runs, which leaves the empty list and dictionary below in place.
        var needToCreateVideoAnalysts = !isReserved && (isTestAttached || isMdAnalystsShouldBeCreated);

        // These defaults are passed by ref. When no analysts are created, TimeSpan.MaxValue and
        // false reach CreateParams unchanged.
        var notNeedCalcPerformesInterval = TimeSpan.MaxValue;
        var isNewDetectorVersions = false;
        var videoAnalysts = new List<VideoAnalyst>();
        var baseAnalystsByAnalystId = new Dictionary<Guid, BaseVideoAnalyst>();
        if (needToCreateVideoAnalysts && !AppEnvironment.IsConfiguratorRunning)
        {
            var pluginAnalystFactory = new AnalystFactory();

            // Base analysts are created first because CreateAnalysts takes the dictionary they
            // fill.
            baseAnalystsByAnalystId = pluginAnalystFactory.CreateBaseAnalysts(chDef, analystToolSet, serverRole);

            videoAnalysts = pluginAnalystFactory.CreateAnalysts(chDef, analystToolSet, frameEvGtr,
                analystToolSet.ConfigReader, serverRole, ref isNewDetectorVersions, ref notNeedCalcPerformesInterval,
                baseAnalystsByAnalystId);
        }

        var streamGetterCtxFactory = new AnalyserParametersBuilder();
        var streamGetterCtx = streamGetterCtxFactory.CreateParams(chDef, archiveWriter, isReserved,
            isVideoAnalyticsServer, isTestAttached, isNewDetectorVersions, notNeedCalcPerformesInterval);

        var externalArchiveSyncsAdapter = new ExternalSyncHelper();
        // Yields the main or reserve archive queue first, followed by the ordinary-by-alarms queue
        // only when the writer is writable.
        var resultArchiveFramesWriter = CreateFramesWriterStreams(chDef, archiveWriter, archiveSynchronizing,
            isReserved, replicationArchiveProvider, externalArchiveSyncsAdapter);

        // A single throttled logger instance is shared by StreamGettersHandler and
        // MotionAnalysisChannel.
        var roundTripTime = new ThrottledLogger("Status_Analyser", 120000, false);
        var analyserPerformanceCounter = new ChannelCounter();
        var self = new ChannelAnalyser(chDef, streamGetterCtx, videoAnalysts, externalArchiveSyncsAdapter,
            frameEvGtr, analyserPerformanceCounter, serverRole, baseAnalystsByAnalystId);

        // The handler must exist before MotionAnalysisChannel because it is passed into that
        // constructor. It also receives this instance and the shared ExternalSyncHelper.
        self._StreamGettersHandler = new StreamGettersHandler(roundTripTime, archiveWriter, self._ChannelInfo,
            resultArchiveFramesWriter, frameEvGtr, self, chDef, externalArchiveSyncsAdapter,
            replicationArchiveProvider, channelsConfigReader, multiServerConfigReader, analyserPerformanceCounter);

        self._FramesSequence = new MotionAnalysisChannel(chDef, streamGetterCtx, roundTripTime,
            self._StreamGettersHandler, frameEvGtr, motionDetector, videoAnalysts, self._ChannelInfo, eventReceiver,
            analyserPerformanceCounter, serverRole, baseAnalystsByAnalystId);

        // Saved initiators are applied only after the handler exists, because InitiatorsFromState
        // calls StopRecording on it.
        if (savedState != null)
        {
            InitiatorsFromState(savedState, streamGetterCtx, self._StreamGettersHandler);
        }

        return self;
    }

    /// <summary>
    /// Changes pluginCoder.Parameters in place, and decoder reinitialization is always disabled.
    /// Example: with playback running and SkipStaggeredFrames true, it selects
    /// SkipNonreferenceFrames and DecodingFps becomes ThrottleGate.DecodingOriginalFps, leaving
    /// partial decoding alone. Without playback, DecodingFps comes from MaxSilenceSeconds and
    /// partial decoding is disabled.
    /// </summary>
    public static void SetDecodingSettingsForH264AndMpeg4(DecodingSubscriberHolder pluginCoder, ArchiveSettings ctx)
    {
        pluginCoder.Parameters.DisableReinitializeDecoder = true;

        // When recording is off, only a small image is requested.
        if (!ctx.IsRecordingEnabled)
            pluginCoder.Parameters.VideoRequiredType = VideoRequiredTypes.SmallImage;

        if (ctx.IsPlaybackRunning)
        {
            pluginCoder.Parameters.VideoRequiredFramesSkippingMode = ctx.SkipStaggeredFrames
                ? VideoRequiredFramesSkippingModes.SkipNonreferenceFrames
                : VideoRequiredFramesSkippingModes.VaryingFramesCount;
            pluginCoder.Parameters.DecodingFps = ThrottleGate.DecodingOriginalFps;
        }
        else
        {
            pluginCoder.Parameters.DecodingFps = ctx.MaxSilenceSeconds;
        }

        if (!ctx.IsPlaybackRunning)
        {
            pluginCoder.Parameters.DisablePartlyDecodeForH264AndMpeg4 = true;
        }

        // This method only ever turns the flag on and never resets it to false.
        if (ctx.IsSaveRequested)
        {
            pluginCoder.Parameters.UseAccurateDecodingFps = true;
        }
    }

    /// <summary>
    ///     Закрытие анализатора
    /// </summary>
    public void Dispose()
    {
        if (_IsShuttedDown) return;

        _IsShuttedDown = true;

        try
        {
            // Raised first, so a worker that is still running leaves at its next flag check.
            _DoShutdown = true;

            _ExternalArchiveSyncsAdapter?.Dispose();
            _ExternalArchiveSyncsAdapter?.Dispose();
            VideoAnalyticsClient?.Dispose();
            _FramesSequence.Shutdown();
            _StreamGettersHandler?.FrameRouter?.Dispose();
            SoundFrameQueue?.Clear();
            SoundFrameQueue?.Dispose();
            SoundState?.Dispose();

            // Each analyst is disposed here before the collection is cleared. The base analysts
            // dictionary is handled the same way.
            foreach (var videoAnalyst in VideoAnalysts)
            {
                videoAnalyst?.Dispose();
            }

            VideoAnalysts?.Clear();

            foreach (var baseVideoAnalyst in BaseAnalysts.Values)
            {
                baseVideoAnalyst?.Dispose();
            }

            BaseAnalysts?.Clear();
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "");
        }
        finally
        {
            // Runs in finally, so finalization is suppressed even when cleanup threw; that
            // exception is only logged.
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Returns true only in BySchedule mode. If a week schedule is set, the local form of utcTime
    /// must fall inside it for the given status. If no schedule is set, only status Always counts.
    /// Example: BySchedule mode with a null schedule and status Always gives true, while any other
    /// mode gives false.
    /// </summary>
    public bool IsRecordingScheduled(DateTime utcTime, SelectedStatus status)
    {
        var isWeekSchedule = Parameters.ArchiveMode == ChannelArchiveModes.BySchedule;
        var isScheduleSet = Parameters.ArchiveSheduleWeekIntervals != null;
        var isInsideByAlarms = isScheduleSet &&
                               Parameters.ArchiveSheduleWeekIntervals.IsInside(utcTime.ToLocalTime(), status);
        var isInside = !isScheduleSet && status == SelectedStatus.Always;
        return isWeekSchedule && (isInsideByAlarms || isInside);
    }

    /// <summary>
    /// Sends message to the first enabled analyst whose runtime type GUID equals analystGuid.
    /// Returns null when none matches, and also when ProcessCommand throws, in which case the
    /// exception is logged.
    /// </summary>
    public object ResolveScheduledValue(int commandCode, Guid analystGuid, object message)
    {
        try
        {
            var analyst = VideoAnalysts.FirstOrDefault(a => a.GetType().GUID == analystGuid);
            return analyst?.ProcessCommand(message);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "ProcessAnalystCommand");
        }

        return null;
    }

    /// <summary>
    /// Consumes the test flag if it is set. If a live worker exists and shutdown was requested,
    /// waits up to 5 s for it, logs when it does not end, then still starts a new thread. A live
    /// worker with no shutdown requested is left running. On BaseServer, any analytics client is
    /// disposed and cleared before the new thread starts.
    /// </summary>
    public void StartCalc()
    {
        if (_cancelKillingForChannelInTest)
        {
            _cancelKillingForChannelInTest = false;
            return;
        }

        var mustOutExternal = false;
        if (_WorkerThread != null && _WorkerThread.IsAlive)
        {
            if (_DoShutdown)
            {
                if (!_WorkerThread.Join(5000))
                {
                    LogHost.NewMessage("No waiting for stopping analizer stream.84yra9iw83hr.");
                }
            }
            else
            {
                mustOutExternal = true;
            }
        }

        if (mustOutExternal) return;

        _DoShutdown = false;

        if (_ServerRoleForChannel == ServerRole.BaseServer)
        {
            VideoAnalyticsClient?.Dispose();
            VideoAnalyticsClient = null;
        }

        _WorkerThread = ThreadWrapper.Run(RunChannelAnalysis, "ChannelAnalyzer " + _ChannelIdentStr,
            ThreadUtils.ThreadMaxStackSize);
    }

    /// <summary>
    /// Only signals the worker and does not wait for it; the loop sees the flag within about one
    /// poll interval. Released subscribers run synchronously here.
    /// </summary>
    public void Shutdown()
    {
        _DoShutdown = true;
        _StreamGettersHandler?.ShutdownOccured();
        OnReleased();
    }

    /// <summary>
    /// Returns true at once if shutdown was already requested. Otherwise it interrupts the worker
    /// and waits up to 5 s. On success it clears the thread, sets the flag and returns true without
    /// raising Released. On timeout, with no thread, or after a swallowed exception, it raises
    /// Released and returns false.
    /// </summary>
    public bool KillNow()
    {
        try
        {
            if (_DoShutdown)
                return true;

            _WorkerThread?.InterruptAndStop();

            if (_WorkerThread?.Join(5000) ?? false)
            {
                _WorkerThread = null;
                _DoShutdown = true;
                return true;
            }
        }
        catch (Exception)
        {
            //ignore
        }

        OnReleased();
        return false;
    }

    /// <summary>
    /// Sets the flag first. For a live worker it waits up to the timeout and returns true if the
    /// worker ended, or logs and returns false if not; neither path raises Released. When there is
    /// no live worker, or an exception is swallowed, Released is raised and true is returned.
    /// </summary>
    public bool KillNow(int millisecondsTimeout = 60000)
    {
        try
        {
            _DoShutdown = true;

            if (_WorkerThread != null && _WorkerThread.IsAlive)
            {
                if (_WorkerThread.Join(millisecondsTimeout)) return true;
                LogHost.NewMessage(
                    "Failed to complete the Channelanalyser stream for the specified time.The flow is hung.");
                return false;
            }
        }
        catch (Exception)
        {
            //ignore
        }

        OnReleased();
        return true;
    }

    public void UseKillingForChannelInTest()
    {
        _cancelKillingForChannelInTest = true;
    }

    /// <summary>
    /// Creates the plugin host's motion detector type by reflection and casts the result. It adds
    /// one MDZone per configured channel zone.
    /// </summary>
    private static MotionDetectorAdapter CreateMotionDetector(SecChannel chDef)
    {
        var motionDetector = (MotionDetectorAdapter)
            Activator.CreateInstance(ApplicationHost.PluginHost.MotionDetectorType);
        foreach (var zoneDef in chDef.Zones)
        {
            var zone = new MDZone(zoneDef.Map, 10f, zoneDef.MinObjWidth, zoneDef.MinObjHeight,
                zoneDef.ZoneId);
            motionDetector.AddZone(zone);
        }

        return motionDetector;
    }

    /// <summary>
    /// For each saved initiator whose end time is still ahead, and only while archiving is enabled
    /// and not AlwaysOn, schedules StopRecording with the remaining milliseconds; an end 90 s away
    /// gives 90000. Every other entry is removed from savedState, and the scheduled ones stay in
    /// it. Removals are collected first and done after the loop, so the collection is not changed
    /// while it is being enumerated.
    /// </summary>
    private static void InitiatorsFromState(ChannelAnalyserState savedState, ArchiveSettings parameters,
        StreamGettersHandler analyserControlState)
    {
        var listInitiators = new List<Tuple<RecordInitiatorTypes, DateTime>>();
        var utcTime = DateTime.Now;
        foreach (var tuple in savedState.RecordInitiators)
        {
            if (parameters.IsArchiveEnabled && parameters.ArchiveMode != ChannelArchiveModes.AlwaysOn && utcTime < tuple.Item2)
            {
                var timeRemain = tuple.Item2 - utcTime;
                var msRemain = (int)timeRemain.TotalMilliseconds;
                analyserControlState.StopRecording(tuple.Item1, true, msRemain, false);
            }
            else
            {
                listInitiators.Add(tuple);
            }
        }

        foreach (var t in listInitiators)
        {
            savedState.RecordInitiators.Remove(t);
        }
    }

    /// <summary>
    ///     Определение роли сервера для канала
    /// </summary>
    private static ServerRole DetermineServerRole(SecChannel chDef, bool isVideoAnalyticsServer,
        IChannelsConfigReader channelsConfigReader)
    {
        // Being a video analytics server takes precedence over the bindings. Otherwise, a remote
        // analytics binding gives BaseServer, and null Bindings give Standalone.
        var chConfig = channelsConfigReader.FindChannelConfig(chDef.Id);
        var isUseRemoteVideoAnalyticsServer = chConfig.Bindings?.IsUseRemoteVideoAnalyticsServer() ?? false;
        var serverRole = isVideoAnalyticsServer
            ? ServerRole.VideoAnalyticsServer
            : isUseRemoteVideoAnalyticsServer
                ? ServerRole.BaseServer
                : ServerRole.Standalone;
        return serverRole;
    }

    /// <summary>
    /// The first list entry is always added, but it is null when archiveWriter is null, so callers
    /// can receive a one-element list holding null.
    /// </summary>
    private static IReadOnlyList<IFrameWriterQueue> CreateFramesWriterStreams(SecChannel chDef,
        IEventArchiveWriter archiveWriter, IArchiveSynchronizerFactory archiveSynchronizing, bool isReserved,
        IReplicationArchiveProvider replicationArchiveProvider,
        ExternalSyncHelper externalSyncsAdapter)
    {
        var result = new List<IFrameWriterQueue>();
        var resultArchiveFramesWriter =
            GetArchiveFramesWriterStream(chDef, archiveWriter, archiveSynchronizing,
                isReserved ? ArchiveTypes.Reserve : ArchiveTypes.Main, externalSyncsAdapter,
                replicationArchiveProvider);
        result.Add(resultArchiveFramesWriter);
        if (archiveWriter == null || !archiveWriter.IsWritable) return result;
        var ordinaryArchiveFramesWriter =
            GetArchiveFramesWriterStream(chDef, archiveWriter, archiveSynchronizing, ArchiveTypes.OrdinaryByAlarms,
                externalSyncsAdapter, replicationArchiveProvider);
        result.Add(ordinaryArchiveFramesWriter);
        return result;
    }

    private static IFrameWriterQueue GetArchiveFramesWriterStream(SecChannel chDef,
        IEventArchiveWriter archiveWriter, IArchiveSynchronizerFactory archiveSynchronizing, ArchiveTypes archiveType,
        ExternalSyncHelper externalSyncsAdapter,
        IReplicationArchiveProvider replicationArchiveProvider)
    {
        // With no writer, neither a queue nor synchronizers are created.
        if (archiveWriter == null) return null;
        var resultArchiveFramesWriter = archiveWriter.GetArchiveFramesWriterStream(archiveType, chDef.Id);
        // Synchronizers are attempted only when a factory is supplied. They go into the shared
        // ExternalSyncHelper, which the worker loop polls through TrySynchronize.
        if (archiveSynchronizing != null)
        {
            externalSyncsAdapter.TryCreateSynchronizers(chDef, archiveWriter, archiveSynchronizing, archiveType,
                VideoServerFacade.SyncNetDirect, replicationArchiveProvider);
        }

        return resultArchiveFramesWriter;
    }

    /// <summary>
    /// Called from the worker thread. It marks archiving inactive, notifies the handler and then
    /// disposes the whole analyser.
    /// </summary>
    private void AnalyserStopped()
    {
        _StreamGettersHandler.ArchiveRecordingActive = false;
        _StreamGettersHandler.ShutdownOccured();
        Dispose();
    }

    private void RunChannelAnalysis(ThreadArgs threadArgs)
    {
        try
        {
            _StreamGettersHandler.ArchiveRecordingActive = false;
            // Announces that archiving is off once at thread start, before any pass runs.
            _FramesEventGenerator.FireNewChannelEvent(
                new ArchiveRecChangedEvent(_StreamGettersHandler.ArchiveRecordingActive));

            while (threadArgs.IsNotCanceled && !_DoShutdown)
            {
                IEncodedFrame coderResult = null;
                try
                {
                    if (_cancelKillingForChannelInTest)
                    {
                        Thread.Sleep(300);
                        continue;
                    }

                    // Archiving control and reconfiguration are skipped on a video analytics
                    // server.
                    if (_ServerRoleForChannel != ServerRole.VideoAnalyticsServer)
                    {
                        _StreamGettersHandler.ControlArchivingIfNeeded();
                        _StreamGettersHandler.TryReconfigureExtTts();
                    }

                    // Waiting up to PollTimeoutMs here paces the loop in either branch.
                    if (VideoAnalyticsClient != null)
                        coderResult = VideoAnalyticsClient.CreateScope(PollTimeoutMs);
                    else
                        Thread.Sleep(PollTimeoutMs);

                    // A request that arrives during the wait ends the thread here. This path skips
                    // the subscription and queue clearing that the normal loop exit performs.
                    if (_DoShutdown)
                    {
                        AnalyserStopped();
                        return;
                    }

                    if (Parameters.IsNeedToCalcSoundLevel)
                        TickAudioDetector();

                    _ExternalArchiveSyncsAdapter.TrySynchronize();

                    // A base server only refreshes archive state and does not analyse frames.
                    // Other roles analyse coderResult, which is null when no client is set.
                    if (_ServerRoleForChannel != ServerRole.BaseServer)
                    {
                        _FramesSequence.SummaryProcessing(coderResult);
                    }
                    else
                    {
                        _FramesSequence.RefreshArchiveState();
                    }
                }
                catch (OutOfMemoryException ex)
                {
                    LogHost.LogException(ex, "Reset the server.");
                    ServerProblemsStore.SetLastError(ServerProblems.OutOfMemory);
                    // An out-of-memory error is logged and recorded as the last server problem,
                    // and the process exits with code 1.
                    BaseProcess.CollectGarbageAndExit(1);
                }
                catch (ThreadAbortException)
                {
                    // The abort is reset, so the loop exits on the flag and the cleanup after it
                    // runs. Setting the flag also makes any later start see a shutdown.
                    Thread.ResetAbort();
                    _DoShutdown = true;
                }
                catch (Exception ex)
                {
                    // Any other error is logged, and the loop continues with its next pass.
                    LogHost.LogException(ex, "Error in the analysis system");
                }
                finally
                {
                    // Runs on every pass, including after exceptions and the test-idle continue,
                    // when coderResult is still null.
                    coderResult?.Dispose();
                }
            }

            // The normal exit path releases subscriptions and empties both queues before the final
            // stop.
            _StreamGettersHandler.ShutdownAllSubScriptions();
            SoundFrameQueue.Clear();
            EventQueue.Clear();
            AnalyserStopped();
        }
        catch (ThreadAbortException)
        {
            //NOT RAISE
        }
        catch (OutOfMemoryException ex)
        {
            LogHost.LogException(ex, "Reset the server.");
            ServerProblemsStore.SetLastError(ServerProblems.OutOfMemory);
            BaseProcess.CollectGarbageAndExit(1);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "anmain");
        }
    }

    /// <summary>
    /// Fires an alert event when ShouldEmitAlert accepts the LowCutoffFrequency threshold. A result
    /// event follows whenever an update is due or an alert fired, so every alert is paired with a
    /// result that carries the threshold and the current level.
    /// </summary>
    private void TickAudioDetector()
    {
        var isAlert = false;
        if (SoundState.ShouldEmitAlert(Parameters.LowCutoffFrequency))
        {
            _FramesEventGenerator.FireNewChannelEvent(new SoundDetectorAlertEvent());
            isAlert = true;
        }

        if (SoundState.ShouldEmitUpdate() || isAlert)
        {
            _FramesEventGenerator.FireNewChannelEvent(new SoundDetectorResultEvent(new SoundDetectorData
            {
                DetectLevel = Parameters.LowCutoffFrequency,
                Level = SoundState.CurrentLevel
            }));
        }
    }

    /// <summary>
    /// Logs and absorbs any exception thrown by a subscriber. It then clears the event, so each
    /// subscription is invoked at most once and later calls invoke nothing.
    /// </summary>
    private void OnReleased()
    {
        try
        {
            Released?.Invoke();
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Exception while releasing actions ChannelAnalyser");
        }

        Released = null;
    }
}
