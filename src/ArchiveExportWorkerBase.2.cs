/*
 * Runs an archive export on a background thread and reports the outcome through callbacks.
 * StartExport joins any earlier thread and starts Export. Export picks a full export, which uses
 * one frame saver for all channels, or a per-channel export, which uses a new saver, buffer and
 * decoder for each channel. For each channel, SaveChannelFrames asks the subclass to start
 * delivering frames into SaveFramesQueue. It then drains the queue into the saver until end of
 * stream, a stop, or a video frame past EndTime. StopRequested and StreamEnded are volatile
 * because the stop call and the producer callbacks change them while the export thread reads them.
 */
using System;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.Queues;
using Gardalor.RealTimeFrameProviding;

public abstract class ArchiveExportWorkerBase : IDisposable
{
    /// <summary>
    /// Set at the end of Export from the savers' ExportVideosTooBig flag, not from whether the
    /// thread completed.
    /// </summary>
    private bool _isFinished;
    protected ArchiveExportParameters ExportRequest;
    private Action<int> _onSuccessFinished;
    private Action<ExportArchiveErrorType> _showError;
    private Action<RawFrameWrapper, Guid, int, bool> _onRepresentVideoFrame;
    private Action<Guid> _onFinishedOneChannel;
    private Action<Guid> _onStartedOneChannel;
    /// <summary>
    /// Set by StopExport from any thread and read by the save loop and the subclass enqueue path;
    /// reset to false at the start of each run.
    /// </summary>
    protected volatile bool StopRequested;
    /// <summary>
    /// Set by the producer at end of stream or on failure; reset for each channel in
    /// SaveChannelFrames.
    /// </summary>
    protected volatile bool StreamEnded;
    private Thread _exportThread;
    /// <summary>
    /// Running total of exported video time across channels, passed to the success callback.
    /// </summary>
    private volatile int _lastExportedTime;
    private bool _exportSucceeded;
    private readonly IFrameFactoryService _frameDecodingService;

    protected abstract void StartChannelExport(ArchiveExportParameters archiveExportArgs, Guid key);

    protected abstract void RequestMoreVideoFrames();

    public bool IsFinished
    {
        get { return _isFinished; }
        private set { _isFinished = value; }
    }

    /// <summary>
    /// Filled by the subclass frame callbacks and drained by SaveChannelFrames on the export
    /// thread.
    /// </summary>
    protected readonly DataQueue<FrameRef> SaveFramesQueue = new DependentAndSoundFrameQueue(10000, 10000);

    protected ArchiveExportWorkerBase(
        IFrameFactoryService frameDecodingService, 
        Action<int> onSuccessFinished, 
        Action<ExportArchiveErrorType> showError,
        Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame,
        Action<Guid> onFinishedOneChannel,
        Action<Guid> onStartedOneChannel)
    {
        if (frameDecodingService == null) throw new ArgumentNullException("frameDecodingService");

        _frameDecodingService = frameDecodingService;
        _onSuccessFinished = onSuccessFinished;
        _showError = showError;
        _onRepresentVideoFrame = onRepresentVideoFrame;
        _onFinishedOneChannel = onFinishedOneChannel;
        _onStartedOneChannel = onStartedOneChannel;
    }

    /// <summary>
    /// Callbacks are cleared before stopping, so a run that ends after Dispose reports nothing.
    /// </summary>
    public void Dispose()
    {
        _onSuccessFinished = null;
        _showError = null;
        _onRepresentVideoFrame = null;
        _onFinishedOneChannel = null;
        _onStartedOneChannel = null;
        StopExport();
    }

    public void StartExport(ArchiveExportParameters archiveExportArgs)
    {
        ExportRequest = archiveExportArgs;
        // Stops and waits for any earlier run, so only one export thread uses the shared queue and
        // flags.
        JoinExportThread();
        _exportThread = new Thread(Export) { IsBackground = true, Name = "Archive Export" };
        // Export gets the request as its state argument, while the ExportRequest field is later
        // overwritten per channel by the subclass.
        _exportThread.Start(ExportRequest);
    }

    public void JoinExportThread()
    {
        try
        {
            StopExport();
            var thread = _exportThread;
            // Waits up to 120000 ms, that is two minutes, for the thread to finish before aborting
            // it.
            if (thread != null && !thread.Join(120000))
            {
                thread.Abort();
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "sfefesdfsd");
        }
        finally
        {
            // Cleared even if joining throws, so the next StartExport always creates a new thread.
            _exportThread = null;
        }
    }

    public virtual void StopExport()
    {
        try
        {
            _exportSucceeded = true;
            StopRequested = true;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "dffdgfgd");
        }
    }

    private void ShowSuccess(int exportedTime)
    {
        var handler = _onSuccessFinished;
        if (handler != null) handler(exportedTime);
    }

    private void ShowExportFailed()
    {
        var handler = _showError;
        if (handler != null) handler(ExportArchiveErrorType.WhenConvertation);
    }

    private void ShowExportNotEnoughSpaceOnDisk()
    {
        var handler = _showError;
        if (handler != null) handler(ExportArchiveErrorType.WhenNotEnoughSpace);
    }

    private void ShowWarningWhenCreatingAviFile()
    {
        var handler = _showError;
        if (handler != null) handler(ExportArchiveErrorType.WhenCreatingAviFile);
    }

    private void ShowExportingFinishedOneChannel(Guid channelId)
    {
        var handler = _onFinishedOneChannel;
        if (handler != null) handler(channelId);
    }

    private void ShowExportingOneChannel(Guid channelId)
    {
        var handler = _onStartedOneChannel;
        if (handler != null) handler(channelId);
    }

    private void Export(object state)
    {
        // Any other state object ends the thread without any callback.
        var archiveExportArgs = state as ArchiveExportParameters;
        if (archiveExportArgs == null) return;

        var createMcmFile = false;
        var errorCount = 0;
        var finished = false;
        _exportSucceeded = true;

        try
        {
            if (archiveExportArgs.FullExport)
            {
                DoFullExport(archiveExportArgs, ref errorCount, out finished);
            }
            else
            {
                DoNotFullExport(archiveExportArgs, ref errorCount, out finished);
            }
        }
        catch (McmCreateFileException)
        {
            // An MCM file-creation failure is reported as the AVI-file warning rather than as a
            // generic failure.
            createMcmFile = true;
            _exportSucceeded = false;
        }
        catch (NotEnoughSpaceOnDiskException)
        {
            // In finally this is followed by ShowExportFailed, since only createMcmFile selects a
            // different path there.
            ShowExportNotEnoughSpaceOnDisk();
            _exportSucceeded = false;
        }
        catch (GardalorException)
        {
            _exportSucceeded = false;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Unexpected error while export (2)");
            _exportSucceeded = false;
        }
        finally
        {
            // finally runs for every outcome after the try begins, so the queue is always drained
            // and only one of success, AVI warning or failure is chosen.
            IsFinished = finished;
            ClearQueue();
            if(_exportSucceeded)
                ShowSuccess(_lastExportedTime);
            else if(createMcmFile)
                ShowWarningWhenCreatingAviFile();
            else
                ShowExportFailed();
        }
    }

    private void DoNotFullExport(ArchiveExportParameters archiveExportArgs, ref int errorCount, out bool finished)
    {
        StopRequested = false;
        _lastExportedTime = 0;

        var anExportedChannels = archiveExportArgs.ExportChannelsData;
        // ToDictionary throws on duplicate channel ids; Export catches that and reports a failure.
        var anNameOfChannels = anExportedChannels.ToDictionary(exportChannelInfo => exportChannelInfo.Id, exportChannelInfo => exportChannelInfo.Name);
        var exportVideosToOn = false;
        // Offsets build up per channel: if channel 1 saves 4000 ms and channel 2 saves 3000 ms,
        // channel 2 starts at 4000 and _lastExportedTime ends at 7000.
        int lastExportedTime = 0;
        for (var i = 0; i < anExportedChannels.Count; i++)
        {
            if (StopRequested) break;
            var anExportedChannel = anExportedChannels[i];
            // Each channel gets its own argument set, and sound export is turned off here for
            // channels whose IsSoundOn is false.
            var anArchiveExportArgs = archiveExportArgs.GetArchiveExportArgs(i);
            if (anExportedChannel.IsSoundOn == false)
                anArchiveExportArgs.ExportSoundFramesArchives = false;
            ShowExportingOneChannel(anExportedChannel.Id);
            var frameBuffer = _frameDecodingService.CreateFrameBuffer(false);
            var frameDecoder = _frameDecodingService.CreateFrameDecoder();
            var frameSaver = FrameSaverBase.CreateArchiveExportFrameSaver(_frameDecodingService,
                frameBuffer, frameDecoder, anNameOfChannels, anArchiveExportArgs, _onRepresentVideoFrame);

            using (frameSaver)
            {
                SaveChannelFrames(anArchiveExportArgs, anExportedChannel.Id, frameSaver, lastExportedTime, ref errorCount);
                lastExportedTime += frameSaver.ExportedVideoFramesInMilliSecond;
                ClearQueue();
                if (!StopRequested)
                {
                    ShowExportingFinishedOneChannel(anExportedChannel.Id);
                }
            }

            // finished ends up true if the saver of any channel reported ExportVideosTooBig.
            exportVideosToOn = exportVideosToOn || frameSaver.ExportVideosTooBig;
            frameBuffer.Dispose();
            frameDecoder.Dispose();
        }
        finished = exportVideosToOn;
    }

    private void DoFullExport(ArchiveExportParameters archiveExportArgs, ref int errorCount, out bool finished)
    {
        // Full export shares one buffer, decoder and saver across all channels, starts each at
        // offset 0 and applies no per-channel sound switch. There is no stop check between
        // channels, but a stop ends each channel's loop before it dequeues anything.
        StopRequested = false;
        _lastExportedTime = 0;

        var anNameOfChannels = archiveExportArgs.ExportChannelsData.ToDictionary(exportChannelInfo => exportChannelInfo.Id, exportChannelInfo => exportChannelInfo.Name);
        var frameBuffer = _frameDecodingService.CreateFrameBuffer(false);
        var frameDecoder = _frameDecodingService.CreateFrameDecoder();
        var frameSaver = FrameSaverBase.CreateArchiveExportFrameSaver(_frameDecodingService,
            frameBuffer, frameDecoder, anNameOfChannels, archiveExportArgs, _onRepresentVideoFrame);
        using (frameSaver)
        {
            foreach (var archiveExportChannelData in archiveExportArgs.ExportChannelsData)
            {
                ShowExportingOneChannel(archiveExportChannelData.Id);
                SaveChannelFrames(archiveExportArgs, archiveExportChannelData.Id, frameSaver, 0, ref errorCount);
                ClearQueue();
                if (!StopRequested)
                {
                    ShowExportingFinishedOneChannel(archiveExportChannelData.Id);
                }
            }
        }
        finished = frameSaver.ExportVideosTooBig;
        frameBuffer.Dispose();
        frameDecoder.Dispose();
    }

    private void ClearQueue()
    {
        try
        {
            // Each pending FrameRef is disposed before clearing so dropped frames release their
            // resources. Errors are only logged, because this also runs inside finally.
            var framesStillInQueue = SaveFramesQueue.DequeueAll();
            if (framesStillInQueue != null)
            {
                foreach (var frameRef in framesStillInQueue)
                {
                    if (frameRef != null)
                        frameRef.Dispose();
                }
            }
            SaveFramesQueue.Clear();
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "dfkkfgmgfkk");
        }
    }

    private void SaveChannelFrames(ArchiveExportParameters archiveExportArgs, Guid key, FrameSaverBase archiveExportSaver, int lastExportedTime, ref int errorCount)
    {
        // StreamEnded and the queue are reset before StartChannelExport, so frames or an end
        // marker from the previous channel cannot be read for this one.
        StreamEnded = false;
        SaveFramesQueue.Clear();
        StartChannelExport(archiveExportArgs, key);

        bool wasStartFramesSkip = false;

        // Runs while not stopped and while the stream is open or frames remain. Once a video frame
        // past EndTime has been seen, it only drains frames already in the queue.
        while ((!StreamEnded || SaveFramesQueue.Count > 0) && (!StopRequested && (!wasStartFramesSkip || SaveFramesQueue.Count > 0)))
        {
            // Dequeue waits up to 500 ms and may return null, which just rechecks the loop
            // condition; using disposes every dequeued frame, whether it was saved or skipped.
            using (var frameRefWrapper = SaveFramesQueue.Dequeue(500))
            {
                try
                {
                    // With EndTime 60000, a sound frame at 60040 is dropped quietly, while a video
                    // frame at 60040 sets wasStartFramesSkip so the loop ends after draining.
                    var isSkipped = (frameRefWrapper != null && frameRefWrapper.FrameWrapper.TimeStamp > archiveExportArgs.EndTime);
                    if (frameRefWrapper == null || (isSkipped && frameRefWrapper.FrameWrapper.IsSoundFrame()))
                        continue;
                    // Every dequeued video frame, including one past EndTime, triggers the
                    // producer's next batch request.
                    if (frameRefWrapper.FrameWrapper.IsVideoFrame())
                        RequestMoreVideoFrames();

                    if (isSkipped && !frameRefWrapper.FrameWrapper.IsSoundFrame())
                    {
                        wasStartFramesSkip = true;
                        continue;
                    }

                    var status = archiveExportSaver.SaveFrame(frameRefWrapper, lastExportedTime);
                    // Updated after each frame, so a stop still reports the time exported up to
                    // that point.
                    _lastExportedTime = lastExportedTime + archiveExportSaver.ExportedVideoFramesInMilliSecond;

                    if (status == SaveFrameStatus.NotEnoughSpace)
                        throw new NotEnoughSpaceOnDiskException();
                }
                catch (NotEnoughSpaceOnDiskException ex)
                {
                    LogHost.LogException(ex, "Not enough space while export");
                    throw;
                }
                catch (Exception ex)
                {
                    LogHost.LogException(ex, "Unexpected error while export");
                    errorCount++;
                    // errorCount is shared by all channels of a run through ref. The 351st failure
                    // throws GardalorException, which Export reports as a failure.
                    if (errorCount > 350)
                    {
                        throw new GardalorException();
                    }
                }
            }
        }
    }
}
