/*
 * Exports archived frames of a list of channels on a background thread. A subclass starts frame
 * delivery for a channel and pushes frames into SaveFramesQueue. The export thread drains that
 * queue, hands each frame to an ArchiveExportFrameSaver, and calls OnVideoFrame after each video
 * frame so the subclass can request more. Volatile stop and end-of-stream flags are shared between
 * the caller, the delivery callbacks and the export thread. Each run reports its outcome once,
 * through either the success callback or an error callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.NewArchive;
using Gardalor.Queues;
using Gardalor.RealTimeFrameProviding;
using JetBrains.Annotations;

#region ArchiveExporterBase

public abstract class ArchiveExporterBase : IDisposable
{
    /// <summary>
    /// Shared by two threads: the one delivering frames (EnqueueFrame in PlaybackArchiveExporter)
    /// and the export thread. Frames left in it are disposed by TryDisposeFrameFromQueue.
    /// </summary>
    protected readonly DataQueue<FrameRef> SaveFramesQueue = new DependentAndSoundFrameQueue(10000, 10000);
    protected ExportTask CurrentTask;
    protected readonly List<ChannelConfig> ExportingChannels;
    private readonly IFrameFactory _frameDecodingService;
    private Action<int> _onSuccessFinished;
    private Action _onErrorWhenConvertation;
    private Action _onErrorWhenCreatingExportFile;
    private Action<RawFrameWrapper, Guid, Int32, Boolean> _onRepresentVideoFrame;
    private Action<Guid> _onFinishedOneChannel;
    private Action<Guid> _onStartedOneChannel;

    /// <summary>
    /// Set by Stop on the caller's thread and read by the export loop and by EnqueueFrame.
    /// DoExportToFile and DoExportByChannel reset it to false at the start of each run.
    /// </summary>
    protected volatile Boolean isStopRequested;
    /// <summary>
    /// Set by the frame source when its stream ends or fails. The export loop still drains the
    /// queued frames before it leaves.
    /// </summary>
    protected volatile Boolean frameStreamEnded;

    private Thread _threadExport;

    /// <summary>
    /// Running count of saved frames across all channels. This is the value handed to the success
    /// callback.
    /// </summary>
    private volatile Int32 _currentFrameCounterToRepresenting;
    private Boolean _exportSuccess;

    protected abstract void StartExportChannel(ExportTask wrapper, Guid channelId);

    protected abstract void OnVideoFrame();

    protected ArchiveExporterBase([NotNull] IFrameFactory frameDecodingService,
        List<ChannelConfig> exportingChannels,
        Action<int> onSuccessFinished,
        Action onErrorWhenConvertation,
        Action onErrorWhenCreatingExportFile,
        Action<RawFrameWrapper, Guid, Int32, Boolean> onRepresentVideoFrame,
        Action<Guid> onFinishedOneChannel,
        Action<Guid> onStartedOneChannel)
    {
        if (frameDecodingService == null)
        {
            throw new ArgumentNullException("frameDecodingService");
        }

        ExportingChannels = exportingChannels;
        _frameDecodingService = frameDecodingService;

        _onSuccessFinished = onSuccessFinished;
        _onErrorWhenConvertation = onErrorWhenConvertation;
        _onErrorWhenCreatingExportFile = onErrorWhenCreatingExportFile;
        _onRepresentVideoFrame = onRepresentVideoFrame;
        _onFinishedOneChannel = onFinishedOneChannel;
        _onStartedOneChannel = onStartedOneChannel;
    }

    /// <summary>
    /// The callbacks are cleared before stopping. An export thread that is still finishing then
    /// finds them null, and the Represent methods' null-conditional calls do nothing.
    /// </summary>
    public void Dispose()
    {
        _onSuccessFinished = null;
        _onErrorWhenConvertation = null;
        _onErrorWhenCreatingExportFile = null;
        _onRepresentVideoFrame = null;
        _onFinishedOneChannel = null;
        _onStartedOneChannel = null;

        Stop();
    }

    /// <summary>
    /// StopExport waits for any earlier export thread before the new one starts. The stop flag it
    /// sets is cleared again by the new run.
    /// </summary>
    public void StartExport(ExportTask wrapper)
    {
        CurrentTask = wrapper;
        StopExport();

        _threadExport = new Thread(DoExportToFile) {IsBackground = true, Name = "Archive Export"};
        _threadExport.Start(CurrentTask);
    }

    public void StopExport() 
    {
        try
        {
            Stop();
            var thread = _threadExport;
            if (thread != null)
            {
                // Waits up to 120000 ms (two minutes) for the thread to end before aborting it.
                if (!thread.Join(120000))
                {
                    thread.Abort();
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLogger.Error(ex, "sfefesdfsd");
        }
        finally
        {
            _threadExport = null;
        }
    }

    public virtual void Stop()
    {
        try
        {
            // A stop leaves the run marked successful, so a stopped export ends with the success
            // callback unless an exception later clears the flag.
            _exportSuccess = true;
            isStopRequested = true;
        }
        catch (Exception ex)
        {
            ErrorLogger.Error(ex, "dffdgfgd");
        }
    }

    private void RepresentSuccessFinished(int percent)
    {
        _onSuccessFinished?.Invoke(percent);
    }

    private void RepresentErrorWhileConvertation()
    {
        _onErrorWhenConvertation?.Invoke();
    }

    private void RepresentErrorWhenCreatingExportFile()
    {
        _onErrorWhenCreatingExportFile?.Invoke();
    }

    private void RepresentFinishedOneChannel(Guid channelGuid)
    {
        _onFinishedOneChannel?.Invoke(channelGuid);
    }

    private void RepresentStartedOneChannel(Guid channelGuid)
    {
        _onStartedOneChannel?.Invoke(channelGuid);
    }

    /// <summary>
    /// Thread entry point; an argument that is not an ExportTask ends the thread with no callback.
    /// The finally block disposes leftover frames and reports exactly one outcome: success, a
    /// file-creation error (McmCreateFileException), or a conversion error for any other exception.
    /// </summary>
    private void DoExportToFile(object analystArgs)
    {
        var wrapper = analystArgs as ExportTask;
        if (wrapper == null)
        {
            return;
        }

        var errorWhenCreating = false;
        var errorCount = 0;

        try
        {
            // A compressed task writes all channels through one saver. Otherwise each channel gets
            // its own saver and its own frame consumer and buffer.
            if (wrapper.isCompressed)
            {
                DoExportToFile(wrapper, ref errorCount);
            }
            else
            {
                DoExportByChannel(wrapper, ref errorCount);
            }
        }
        catch (McmCreateFileException)
        {
            errorWhenCreating = true;
            _exportSuccess = false;
        }
        catch (GardalorException)
        {
            _exportSuccess = false;
        }
        catch (Exception ex)
        {
            ErrorLogger.Error(ex, "Unexpected error while export (2)");
            _exportSuccess = false;
        }
        finally
        {
            TryDisposeFrameFromQueue();
            if (_exportSuccess)
            {
                RepresentSuccessFinished(_currentFrameCounterToRepresenting);
            }
            else if (errorWhenCreating)
            {
                RepresentErrorWhenCreatingExportFile();
            }
            else
            {
                RepresentErrorWhileConvertation();
            }
        }
    }

    private void DoExportToFile(ExportTask wrapper, ref int errorCount)
    {
        isStopRequested = false;
        _currentFrameCounterToRepresenting = 0;
        _exportSuccess = true;
        // ToDictionary throws on duplicate channel ids. That exception reaches the generic catch
        // of the thread entry point and is reported as a conversion error.
        var exportChannels = ExportingChannels.ToDictionary(exportChannelInfo => exportChannelInfo.Id, exportChannelInfo => exportChannelInfo.Name);

        var frameProvider = _frameDecodingService.CreateFrameConsumer(false);
        var playbackController = _frameDecodingService.CreateFrameBuffer();
        using (var exporter = ArchiveExportFrameSaver.CreateArchiveExportFrameSaver(
            _frameDecodingService, frameProvider, playbackController, exportChannels, wrapper, _onRepresentVideoFrame))
        {
            foreach (var c in ExportingChannels)
            {
                RepresentStartedOneChannel(c.Id);
                // The start index stays 0 here because the single saver's FramesSaved keeps
                // growing across channels.
                DoExportFrames(wrapper, c.Id, exporter, 0, ref errorCount);
                TryDisposeFrameFromQueue();
                // After a stop, the channel in progress is not reported as finished.
                if (!isStopRequested)
                {
                    RepresentFinishedOneChannel(c.Id);
                }
            }
        }
        frameProvider.Dispose();
        playbackController.Dispose();
    }

    private void DoExportByChannel(ExportTask wrapper, ref int errorCount)
    {
        isStopRequested = false;
        _currentFrameCounterToRepresenting = 0;
        _exportSuccess = true;
        var exportChannels = ExportingChannels.ToDictionary(exportChannelInfo => exportChannelInfo.Id, exportChannelInfo => exportChannelInfo.Name);

        var currentFrameIndex = 0;
        for (var i = 0; i < ExportingChannels.Count; i++)
        {
            if (isStopRequested)
            {
                break;
            }

            var c = ExportingChannels[i];
            // Each channel gets its own copy of the task, and sync is turned off for channels
            // without sound.
            var wrapperForChannel = wrapper.CreateForChannel(i); 
            if (!c.IsSoundOn)
            {
                wrapperForChannel.isSyncEnabled = false;
            }

            RepresentStartedOneChannel(c.Id);
            var frameProvider = _frameDecodingService.CreateFrameConsumer(false);
            var playbackController = _frameDecodingService.CreateFrameBuffer();
            using (var exporter = ArchiveExportFrameSaver.CreateArchiveExportFrameSaver(
                _frameDecodingService, frameProvider, playbackController, exportChannels, wrapperForChannel, _onRepresentVideoFrame))
            {
                DoExportFrames(wrapperForChannel, c.Id, exporter, currentFrameIndex, ref errorCount);
                // Example: channel 0 saves 120 frames and channel 1 saves 30. Channel 1 then
                // starts at index 120, and the reported counter ends at 150.
                currentFrameIndex += exporter.FramesSaved;
                TryDisposeFrameFromQueue();
                if (!isStopRequested)
                {
                    RepresentFinishedOneChannel(c.Id);
                }
            }
            frameProvider.Dispose();
            playbackController.Dispose();
        }
        
    }

    /// <summary>
    /// Disposes every non-null frame still queued, then empties the queue. Errors are logged and
    /// swallowed, so a failure here does not change the outcome reported from the finally block.
    /// </summary>
    private void TryDisposeFrameFromQueue()
    {
        try
        {
            var notDeqeuedFrames = SaveFramesQueue.DequeueAll();
            if (notDeqeuedFrames != null)
            {
                foreach (var frame in notDeqeuedFrames)
                {
                    if (frame != null)
                    {
                        frame.Dispose();
                    }
                }
            }
            SaveFramesQueue.Clear();
        }
        catch (Exception ex)
        {
            ErrorLogger.Error(ex, "dfkkfgmgfkk");
        }

    }

    private void DoExportFrames(ExportTask wrapper,
        Guid channelId,
        [NotNull] ArchiveExportFrameSaver exporter,
        int currentFrameIndex,
        ref int errorCount)
    {
        // Resets per-channel state before the subclass starts delivering frames, so frames queued
        // for an earlier channel are not saved under this one.
        frameStreamEnded = false;
        SaveFramesQueue.Clear();
        StartExportChannel(wrapper, channelId);

        var anyFrameWithError = false;
        // The loop ends when a stop is requested. It also ends when the queue is empty and either
        // the stream has ended or a video frame past toDate was seen. In those last two cases, the
        // frames already queued are drained first.
        while ((!frameStreamEnded || SaveFramesQueue.Count > 0) && 
               !isStopRequested && 
               (!anyFrameWithError || SaveFramesQueue.Count > 0))
        {
            // The frame is disposed at the end of every iteration, including iterations left by
            // continue or break.
            using (var frame = SaveFramesQueue.Dequeue(500))
            {
                try
                {
                    // For frames with a timestamp past toDate, a sound frame is dropped at once. A
                    // video frame still triggers OnVideoFrame but is not saved, and it ends the
                    // channel once the queue is drained.
                    var isTooGreatFrame = frame != null && frame.FrameWrapper.TimeStamp > wrapper.toDate;
                    if (frame == null || (isTooGreatFrame && RawFramesExtensions.IsSoundFrame(frame.FrameWrapper)))
                    {
                        continue;
                    }
                        
                    // Each dequeued video frame asks the subclass for more frames, so delivery is
                    // driven by the export loop.
                    if (RawFramesExtensions.IsVideoFrame(frame.FrameWrapper))
                    {
                        OnVideoFrame();
                    }

                    if (isTooGreatFrame && !RawFramesExtensions.IsSoundFrame(frame.FrameWrapper))
                    {
                        anyFrameWithError = true;
                        continue;
                    }

                    var saveResult = exporter.SaveFrame(frame, currentFrameIndex);
                    _currentFrameCounterToRepresenting = currentFrameIndex + exporter.FramesSaved;

                    // When the target runs out of space, this channel's loop ends, but the run
                    // goes on to the next channel.
                    if (saveResult == ArchiveExport.SaveFrameStatus.NotEnoughSpace)
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    ErrorLogger.Error(ex, "Unexpected error while export");

                    // errorCount is shared across channels through ref. The 351st failing frame of
                    // the whole export throws, and the thread entry point reports it as a
                    // conversion error.
                    errorCount++;
                    if (errorCount > 350)
                    {
                        throw new GardalorException();
                    }
                }
            }
        }
    }
}

#endregion

#region PlaybackArchiveExporter

/// <summary>
/// Feeds the base exporter from an ArchivePlayer that the injected IChannelFactory creates for each
/// channel. Frames arrive through the player's FrameDataReceived event and are copied into
/// SaveFramesQueue.
/// </summary>
public class PlaybackArchiveExporter : ArchiveExporterBase
{
    private ArchivePlayer _player;
    private readonly IChannelFactory _providerCreator;

    public PlaybackArchiveExporter([NotNull] IFrameFactory frameDecodingService,
                                List<ChannelConfig> exportingChannels,
                                Action<int> onSuccessFinished,
                                Action onErrorWhenConvertation,
                                Action onErrorWhenCreatingExportFile,
                                Action<RawFrameWrapper, Guid, Int32, Boolean> onRepresentVideoFrame,
                                Action<Guid> onFinishedOneChannel,
                                Action<Guid> onStartedOneChannel,
                                IChannelFactory providerCreator)
        : base(frameDecodingService, exportingChannels, onSuccessFinished, onErrorWhenConvertation, onErrorWhenCreatingExportFile, onRepresentVideoFrame, onFinishedOneChannel, onStartedOneChannel)
    {
        _providerCreator = providerCreator;
    }

    protected override void StartExportChannel(ExportTask wrapper, Guid channelId)
    {
        // Stops the previous channel's player before replacing it.
        StopPlayer();
        // Later batch requests in OnVideoFrame use this channel's task.
        CurrentTask = wrapper;
        // The channel's IsFastArchive flag is passed to the factory together with the channel id.
        var isFastArchive = ExportingChannels.Find(channel => channel.Id == channelId).IsFastArchive;
        _player = _providerCreator.Create(isFastArchive, channelId);
        _player.FrameDataReceived += OnFrameReceived;
        // A player that is already playing is asked for the next frames from fromDate. Otherwise
        // Play starts it at fromDate.
        if (_player.IsPlaying)
        {
            _player.RequestNextFrames(true, 1d, false,
                                     wrapper.isSyncEnabled, 32, FrameKind.Main, SearchTypes.GreaterOrEqual, wrapper.fromDate, false, false, false);
            return;
        }
        _player.Play(true, 2d, true, wrapper.isSyncEnabled, FrameKind.Main, wrapper.fromDate, false,
                    false, false, SearchTypes.GreaterOrEqual);
    }

    protected override void OnVideoFrame()
    {
        // Uses the current channel's task with the same request arguments as StartExportChannel's
        // already-playing case.
        if (_player != null && _player.IsPlaying)
        {
            _player.RequestNextFrames(true, 1d, false, CurrentTask.isSyncEnabled, 32, FrameKind.Main, SearchTypes.GreaterOrEqual, CurrentTask.fromDate, false, false, false);
        }
        
    }

    /// <summary>
    /// Runs on the thread that raises FrameDataReceived. Frames arriving after a stop or after the
    /// stream has ended are dropped. A null inner frame marks the end of the stream, and any
    /// exception also ends it, so the export loop can finish.
    /// </summary>
    protected void EnqueueFrame(ArchiveFrame frame)
    {
        try
        {
            if (isStopRequested || frameStreamEnded || frame == null)
            {
                return;
            }

            if (frame.frame != null)
            {
                // The queue receives a copy. That copy is disposed by the export loop, or by
                // TryDisposeFrameFromQueue if it is never dequeued.
                SaveFramesQueue.Enqueue(frame.frame.GetCopy());
            }
            else
            {
                frameStreamEnded = true;
            }
        }
        catch (Exception ex)
        {
            ErrorLogger.Error(ex, "sfdksfklsdk");
            frameStreamEnded = true;
        }
    }

    /// <summary>
    /// The base sets the stop flag first, and then the player is stopped so that no more frames are
    /// requested.
    /// </summary>
    public override void Stop()
    {
        base.Stop();
        StopPlayer();
    }

    private void StopPlayer()
    {
        try
        {
            if (_player != null)
            {
                _player.Stop();
            }
        }
        catch (Exception ex)
        {
            ErrorLogger.Error(ex, "dffdgfgd");
        }
    }

    private void OnFrameReceived(Guid channelId, ArchiveFrame frame)
    {
        EnqueueFrame(frame);
    }
}
#endregion
