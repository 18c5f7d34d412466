/*
 * Runs an archive export on a background worker thread and reports the outcome through
 * owner-supplied callbacks. StartExport stops any running export and starts WorkFunc, which
 * exports either all entries into one file or each entry into its own file. A subclass starts
 * playback for a channel and fills SaveFramesQueue, while ExportChannel drains that queue into an
 * ArchiveExportFrameSaver. The volatile flags stopRequested and noMoreFrames are shared between
 * the frame producer, the caller's thread and the worker loop. The finally block in WorkFunc
 * clears the queue and raises either the success notification, with the saved frame count and file
 * names, or the error callbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.Action_;
using Gardalor.Archiving;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.Queues;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

public abstract class ArchiveExportBase : IDisposable
{
    /// <summary>
    /// Options of the current export, set by StartExport; subclasses may replace it with
    /// per-channel options.
    /// </summary>
    protected ArchiveExportOptions request;

    /// <summary>
    /// Callbacks may be null because every call goes through ?.Invoke, and Dispose nulls them all.
    /// </summary>
    private Action<ProviderInfo> _exportFinishedSuccessfully;
    private Action<ExportArchiveErrorType> _showError;
    private Action<RawFrameWrapper, Guid, int, bool> _onRepresentVideoFrame;
    private Action<Guid> _onFinishedOneChannel;
    private Action<Guid> _onStartedOneChannel;

    /// <summary>
    /// Set by RequestStop and reset at the start of each export mode; the worker loop checks it
    /// between frames and between entries.
    /// </summary>
    protected volatile bool stopRequested;
    /// <summary>
    /// Set by the producer when its source has nothing left; ExportChannel resets it per channel
    /// and keeps reading while queued frames remain.
    /// </summary>
    protected volatile bool noMoreFrames;

    private ThreadWrapper _workThread;
    /// <summary>
    /// Video frames saved so far across all channels, passed to the success notification.
    /// </summary>
    private volatile int _savedFramesCount;
    /// <summary>
    /// Decides in WorkFunc's finally block whether success is notified or an error is shown.
    /// </summary>
    private bool _exportSucceeded;
    /// <summary>
    /// True when a single-file saver reports deferred writing; no channel is played then, and the
    /// locked-file error is shown.
    /// </summary>
    private bool _writeDeferred;

    private readonly IFrameFactory _frameFactory;

    protected abstract void StartChannelPlayback(ArchiveExportOptions options, Guid channelId);

    protected abstract void RequestMoreFrames(DateTime fromTime);

    public bool HasExportedFrames { get; private set; }

    /// <summary>
    /// Bounded hand-off between the producer and the worker; queued frames are disposed when
    /// ExportChannel or ClearSaveQueue takes them out.
    /// </summary>
    protected readonly DataQueue<FrameRef> SaveFramesQueue = new DependentAndSoundFrameQueue(10000, 10000);

    protected ArchiveExportBase(
        IFrameFactory frameDecodingService,
        Action<ProviderInfo> exportFinishedSuccessfully,
        Action<ExportArchiveErrorType> showError,
        Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame,
        Action<Guid> onFinishedOneChannel,
        Action<Guid> onStartedOneChannel)
    {
        // Only the frame factory is required; the callbacks may be null.
        if (frameDecodingService == null)
            throw new ArgumentNullException("frameDecodingService");

        _frameFactory = frameDecodingService;
        _exportFinishedSuccessfully = exportFinishedSuccessfully;
        _showError = showError;
        _onRepresentVideoFrame = onRepresentVideoFrame;
        _onFinishedOneChannel = onFinishedOneChannel;
        _onStartedOneChannel = onStartedOneChannel;
    }

    /// <summary>
    /// Callbacks are dropped before stopping so that a worker still finishing raises no
    /// notification; the worker is signalled but not joined.
    /// </summary>
    public void Dispose()
    {
        _exportFinishedSuccessfully = null;
        _showError = null;
        _onRepresentVideoFrame = null;
        _onFinishedOneChannel = null;
        _onStartedOneChannel = null;

        RequestStop();
    }

    public void StartExport(ArchiveExportOptions options)
    {
        // Stored before the stop so that a subclass override of RequestStop sees the new options.
        request = options;

        // Waits for the previous worker so that only one runs; the stop flag set here is reset on
        // the new thread by the export mode method.
        StopExport();

        _workThread = ThreadWrapper.RunWithParameter(request, new ThreadWorkFunc(WorkFunc), "Archive Export");
    }

    public void StopExport()
    {
        try
        {
            RequestStop();

            ThreadWrapper thread = _workThread;

            // Waits up to 120000 ms, two minutes, for the worker to end, then interrupts it.
            if (thread != null && !thread.Join(120000))
                _workThread.InterruptAndStop();
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "sfefesdfsd");
        }
        finally
        {
            // Cleared even when joining or interrupting threw.
            _workThread = null;
        }
    }

    /// <summary>
    /// Only sets flags and returns at once; the worker sees stopRequested at its next loop check,
    /// and subclasses override this to also stop their frame source.
    /// </summary>
    public virtual void RequestStop()
    {
        try
        {
            _exportSucceeded = true;
            stopRequested = true;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "dffdgfgd");
        }
    }

    private void NotifyExportFinished(int framesCount, List<string> fileNames)
    {
        var info = new ProviderInfo(framesCount, HasExportedFrames, fileNames);

        _exportFinishedSuccessfully?.Invoke(info);
    }

    private void ShowConversionError()
    {
        _showError?.Invoke(ExportArchiveErrorType.WhenConvertation);
    }

    private void ShowNotEnoughSpaceError()
    {
        _showError?.Invoke(ExportArchiveErrorType.WhenNotEnoughSpace);
    }

    private void ShowFileCreationError()
    {
        _showError?.Invoke(ExportArchiveErrorType.WhenCreatingAviFile);
    }

    private void ShowFileLockedError()
    {
        _showError?.Invoke(ExportArchiveErrorType.WhenFileIsLocked);
    }

    private void NotifyChannelFinished(Guid channelId)
    {
        _onFinishedOneChannel?.Invoke(channelId);
    }

    private void NotifyChannelStarted(Guid channelId)
    {
        _onStartedOneChannel?.Invoke(channelId);
    }

    /// <summary>
    /// Worker thread entry; the options arrive as the thread parameter.
    /// </summary>
    private void WorkFunc(ThreadArgs threadArgs)
    {
        CancellationToken cancellationToken = threadArgs.CancellationToken;

        var options = threadArgs.Parameter as ArchiveExportOptions;

        // A parameter that is not ArchiveExportOptions ends the thread without any callback.
        if (options == null)
            return;

        bool fileCreationFailed = false;
        int errorCount = 0;
        bool hasFrames = false;

        _exportSucceeded = true;
        _writeDeferred = false;

        try
        {
            if (options.ExportToOneFile)
                ExportToOneFile(cancellationToken, options, ref errorCount, out hasFrames);
            else
                ExportToSeparateFiles(cancellationToken, options, ref errorCount, out hasFrames);

            // When writing was deferred the export methods played nothing, so success is the
            // inverse of that flag.
            _exportSucceeded = !_writeDeferred;
        }
        catch (McmCreateFileException)
        {
            fileCreationFailed = true;
            _exportSucceeded = false;
        }
        catch (NotEnoughSpaceOnDiskException)
        {
            ShowNotEnoughSpaceError();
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
            // If an export method threw, its out value was never assigned and hasFrames keeps its
            // initial false.
            HasExportedFrames = hasFrames;

            // Disposes frames left queued after a stop or an exception.
            ClearSaveQueue();

            // Shown in addition to the outcome chosen below.
            if (_writeDeferred)
                ShowFileLockedError();

            if (_exportSucceeded)
                NotifyExportFinished(_savedFramesCount, options.FileNames);
            else if (fileCreationFailed)
                ShowFileCreationError();
            else
                ShowConversionError();
        }
    }

    /// <summary>
    /// Each entry gets its own options, decoder, encoder and saver; framesOffset carries the video
    /// frames saved by earlier entries, e.g. 120 saved by the first and 80 by the second give
    /// offset 120 for the second and a total of 200.
    /// </summary>
    private void ExportToSeparateFiles(
        CancellationToken cancellationToken,
        ArchiveExportOptions options,
        ref int errorCount,
        out bool hasExportedFrames)
    {
        // Resets the stop flag and the frame counter for this run on the worker thread.
        stopRequested = false;
        _savedFramesCount = 0;

        List<ExportCameraInfo> entries = options.Entries;

        bool hasFrames = false;
        int framesOffset = 0;

        for (int i = 0; i < entries.Count; i++)
        {
            // Checked between entries; within an entry ExportChannel checks the same flags.
            if (stopRequested || cancellationToken.IsCancellationRequested)
                break;

            ExportCameraInfo entry = entries[i];

            ArchiveExportOptions entryOptions = options.ForSingleEntry(i);

            // Entries without sound get AllowOverwrite false on the options returned for that
            // entry.
            if (!entry.IsSoundOn)
                entryOptions.AllowOverwrite = false;

            NotifyChannelStarted(entry.Id);

            IFrameDecoder decoder = _frameFactory.CreateBufferPool(false);
            ISoundFragmentProvider encoder = _frameFactory.CreateImageEncoder();

            ArchiveExportFrameSaver saver = ArchiveExportFrameSaver.CreateArchiveExportFrameSaver(
                _frameFactory, decoder, encoder, entryOptions, _onRepresentVideoFrame);

            // The saver is disposed before the empty-output check and before IsCompleted is read.
            using (saver)
            {
                ExportChannel(cancellationToken, entryOptions, entry.Id, saver, framesOffset, ref errorCount);

                framesOffset += saver.VideoFramesSaved;

                ClearSaveQueue();

                // A channel interrupted by a stop is not reported as finished.
                if (!stopRequested)
                    NotifyChannelFinished(entry.Id);
            }

            // Removes this entry's output file if it holds no video frame.
            DeleteEmptyOutput(saver);

            // One completed entry is enough for the export to count as having frames.
            hasFrames = hasFrames || saver.IsCompleted;

            // Disposed only after the saver that used them.
            decoder.Dispose();
            encoder.Dispose();
        }

        hasExportedFrames = hasFrames;
    }

    /// <summary>
    /// One saver is shared by all entries, played one after another into the same output.
    /// </summary>
    private void ExportToOneFile(
        CancellationToken cancellationToken,
        ArchiveExportOptions options,
        ref int errorCount,
        out bool hasExportedFrames)
    {
        stopRequested = false;
        _savedFramesCount = 0;

        IFrameDecoder decoder = _frameFactory.CreateBufferPool(false);
        ISoundFragmentProvider encoder = _frameFactory.CreateImageEncoder();

        ArchiveExportFrameSaver saver = ArchiveExportFrameSaver.CreateArchiveExportFrameSaver(
            _frameFactory, decoder, encoder, options, _onRepresentVideoFrame);

        // With deferred writing no channel is played and the method goes straight to the cleanup
        // steps.
        _writeDeferred = saver.IsWriteDeferred;

        if (!_writeDeferred)
        {
            using (saver)
            {
                foreach (ExportCameraInfo entry in options.Entries)
                {
                    NotifyChannelStarted(entry.Id);

                    // Offset 0 suffices because the shared saver's VideoFramesSaved already grows
                    // across channels.
                    ExportChannel(cancellationToken, options, entry.Id, saver, 0, ref errorCount);

                    ClearSaveQueue();

                    if (!stopRequested)
                        NotifyChannelFinished(entry.Id);
                }
            }
        }

        DeleteEmptyOutput(saver);

        hasExportedFrames = saver.IsCompleted;

        decoder.Dispose();
        encoder.Dispose();
    }

    /// <summary>
    /// Takes out and disposes every queued frame, then clears; errors are logged and swallowed so
    /// this can run between channels and inside finally blocks.
    /// </summary>
    private void ClearSaveQueue()
    {
        try
        {
            List<FrameRef> frames = SaveFramesQueue.DequeueAll();

            if (frames != null)
            {
                foreach (FrameRef frame in frames)
                    frame?.Dispose();
            }

            SaveFramesQueue.Clear();
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "dfkkfgmgfkk");
        }
    }

    private void ExportChannel(
        CancellationToken cancellationToken,
        ArchiveExportOptions options,
        Guid channelId,
        ArchiveExportFrameSaver saver,
        int framesOffset,
        ref int errorCount)
    {
        // Reset per channel before playback so the producer can signal this channel's end.
        noMoreFrames = false;

        // Drops leftovers so only this channel's frames are read.
        SaveFramesQueue.Clear();

        // Started after the reset and the clear so that its first frames are neither dropped nor
        // ignored.
        StartChannelPlayback(options, channelId);

        bool pastEnd = false;

        // First throws if no entry has this id, which reaches WorkFunc's general catch.
        TimeInterval interval = options.Entries.First(entry => entry.Id == channelId).ExportUtcTimeInterval;

        // Ends on cancellation or stop, or once the queue is empty after the source ended or after
        // a non-sound frame past the interval end was seen.
        while (!cancellationToken.IsCancellationRequested
               && (!noMoreFrames || SaveFramesQueue.Count > 0)
               && !stopRequested
               && (!pastEnd || SaveFramesQueue.Count > 0))
        {
            // Waits up to 500 ms; null means a timeout, and the loop re-checks its conditions. The
            // frame is disposed after each pass, including on continue.
            using (FrameRef frame = SaveFramesQueue.Dequeue(500))
            {
                try
                {
                    // With TimeTo at 10:00:00, a sound frame at 10:00:01 is skipped, while a video
                    // frame at 10:00:01 is skipped and sets pastEnd; a frame at exactly 10:00:00
                    // is kept.
                    bool afterEnd = frame != null && frame.FrameWrapper.TimeStamp > interval.TimeTo;

                    if (frame == null || afterEnd && frame.FrameWrapper.IsSoundFrame())
                        continue;

                    if (afterEnd && !frame.FrameWrapper.IsSoundFrame())
                    {
                        pastEnd = true;
                        continue;
                    }

                    // Each video frame asks the source for the next batch, so frames are pulled as
                    // they are consumed.
                    if (frame.FrameWrapper.IsVideoFrame())
                        RequestMoreFrames(interval.TimeFrom);

                    SaveFrameStatus status = saver.SaveFrame(frame, interval.TimeFrom, framesOffset);

                    // Updated after each frame so the total is current when the finally block
                    // reads it.
                    _savedFramesCount = framesOffset + saver.VideoFramesSaved;

                    // Turned into an exception to leave the loop; the catch below logs and
                    // rethrows it without counting it.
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
                    // Other per-frame errors are logged and counted; errorCount is shared across
                    // channels by ref, so the 351st error in the whole export aborts it.
                    LogHost.LogException(ex, "Unexpected error while export");

                    errorCount = errorCount + 1;

                    if (errorCount > 350)
                        throw new GardalorException();
                }
            }
        }
    }

    /// <summary>
    /// Deletes FirstOutputPath only when no video frame was saved and the file exists; a failed
    /// delete is logged and not rethrown.
    /// </summary>
    private void DeleteEmptyOutput(ArchiveExportFrameSaver saver)
    {
        if (saver.VideoFramesSaved > 0)
            return;

        if (!File.Exists(saver.FirstOutputPath))
            return;

        try
        {
            File.Delete(saver.FirstOutputPath);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Failed to remove an empty file after export. {938AE0D9-9193-4E30-97DE-A9664AA2AFB5}");
        }
    }
}
