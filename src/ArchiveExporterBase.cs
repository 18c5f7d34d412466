/*
 * Runs an archive export on a background thread. A subclass starts each channel's frame source and
 * fills SaveFramesQueue, while ExportChannel drains the queue into an ArchiveExportFrameSaver.
 * Draining stops when the stream ends, the time range is passed, space runs out or a cancel
 * arrives. Channels go either into one shared saver or into one saver each. When the work ends,
 * one of the success, file-creation-error or conversion-error callbacks is raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.Queues;
using Gardalor.RealTimeFrameProviding;

public abstract class ArchiveExporterBase : IDisposable {
    protected ArchiveExportParameters exportParameters;
    protected readonly List<ChannelInfo> ExportingChannels;
    private Action<int> onSuccessFinished;
    private Action onErrorWhenConvertation;
    private Action onErrorWhenCreatingExportFile;
    private Action<RawFrameWrapper, Guid, int> _onRepresentVideoFrame;
    private Action<Guid> onFinishedOneChannel;
    private Action<Guid> onStartedOneChannel;
    /// <summary>
    /// Set by Cancel from any thread and reset when each export starts; checked by the export loops
    /// and by subclasses before they queue frames.
    /// </summary>
    protected volatile bool CancelRequested;
    /// <summary>
    /// Set by the subclass when its frame source ends; ExportChannel resets it before each channel.
    /// </summary>
    protected volatile bool FrameStreamEnded;
    private Thread exportThread;
    private volatile int savedVideoFramesCount;
    private bool isSuccessful;

    protected abstract void StartChannelExport(ArchiveExportParameters parameters, Guid channelId);

    protected abstract void RequestNextVideoFrames();

    /// <summary>
    /// The subclass fills this queue and ExportChannel drains it; ClearSaveFramesQueue disposes any
    /// frames left in it.
    /// </summary>
    protected readonly DataQueue<FrameRef> SaveFramesQueue = new DependentAndSoundFrameQueue(10000, 10000);

    protected ArchiveExporterBase(List<ChannelInfo> exportingChannels, Action<int> onSuccessFinished, Action onErrorWhenConvertation, Action onErrorWhenCreatingExportFile, Action<RawFrameWrapper, Guid, int> onRepresentVideoFrame, Action<Guid> onFinishedOneChannel, Action<Guid> onStartedOneChannel) {
        ExportingChannels = exportingChannels;
        this.onSuccessFinished = onSuccessFinished;
        this.onErrorWhenConvertation = onErrorWhenConvertation;
        this.onErrorWhenCreatingExportFile = onErrorWhenCreatingExportFile;
        _onRepresentVideoFrame = onRepresentVideoFrame;
        this.onFinishedOneChannel = onFinishedOneChannel;
        this.onStartedOneChannel = onStartedOneChannel;
    }

    /// <summary>
    /// The callbacks are cleared first, so an export still running after disposal finishes without
    /// raising any of them.
    /// </summary>
    public void Dispose() {
        onSuccessFinished = null;
        onErrorWhenConvertation = null;
        onErrorWhenCreatingExportFile = null;
        _onRepresentVideoFrame = null;
        onFinishedOneChannel = null;
        onStartedOneChannel = null;

        Cancel();
    }

    public void StartExport(ArchiveExportParameters parameters) {
        exportParameters = parameters;

        // Any earlier export is cancelled and joined or aborted before the new thread starts.
        StopExportThread();

        exportThread = new Thread(ExportThreadProc) { IsBackground = true, Name = "Archive Export" };
        exportThread.Start(exportParameters);
    }

    public void StopExportThread() {
        try {
            Cancel();

            Thread thread = exportThread;
            // Waits up to 120000 ms (two minutes) for the thread to exit, then aborts it.
            if (thread != null && !thread.Join(120000)) thread.Abort();
        } catch (Exception e) {
            LogHost.LogException(e, "sfefesdfsd");
        } finally {
            exportThread = null;
        }
    }

    public virtual void Cancel() {
        try {
            // Cancellation leaves isSuccessful true, so a cancelled export ends with the success
            // callback and the count of frames saved so far.
            isSuccessful = true;
            CancelRequested = true;
        } catch (Exception e) {
            LogHost.LogException(e, "dffdgfgd");
        }
    }

    private void RaiseSuccessFinished(int savedFrames) {
        // The handler is read once into a local, so Dispose nulling the field on another thread
        // can't cause a null call between the check and the invoke.
        var handler = onSuccessFinished;
        handler?.Invoke(savedFrames);
    }

    private void RaiseErrorWhenConvertation() {
        var handler = onErrorWhenConvertation;
        handler?.Invoke();
    }

    private void RaiseErrorWhenCreatingExportFile() {
        var handler = onErrorWhenCreatingExportFile;
        handler?.Invoke();
    }

    private void RaiseFinishedOneChannel(Guid channelId) {
        var handler = onFinishedOneChannel;
        handler?.Invoke(channelId);
    }

    private void RaiseStartedOneChannel(Guid channelId) {
        var handler = onStartedOneChannel;
        handler?.Invoke(channelId);
    }

    private void ExportThreadProc(object state) {
        var portionToExport = state as ArchiveExportParameters;
        // A state of any other type ends the thread without raising a callback.
        if (portionToExport == null) return;

        bool createFileExceptionOccured = false;
        int errorCount = 0;

        try {
            if (portionToExport.ExportToOneFile)
                ExportAllChannelsToOneFile(portionToExport, ref errorCount);
            else
                ExportEachChannelToSeparateFile(portionToExport, ref errorCount);
        } catch (McmCreateFileException) {
            // File-creation failures, including a missing dictionary key, go to the file-creation
            // callback. Other errors, such as the GardalorException thrown after too many frame
            // errors, go to the conversion callback.
            createFileExceptionOccured = true;
            isSuccessful = false;
        } catch (DictionaryKeyNotFoundException) {
            createFileExceptionOccured = true;
            isSuccessful = false;
        } catch (GardalorException) {
            isSuccessful = false;
        } catch (Exception e) {
            LogHost.LogException(e, "Unexpected error while export (2)");
            isSuccessful = false;
        } finally {
            // The queue is emptied and its frames disposed whatever the outcome, before the result
            // callback runs.
            ClearSaveFramesQueue();
            if (isSuccessful)
                RaiseSuccessFinished(savedVideoFramesCount);
            else if (createFileExceptionOccured)
                RaiseErrorWhenCreatingExportFile();
            else
                RaiseErrorWhenConvertation();
        }
    }

    private void ExportEachChannelToSeparateFile(ArchiveExportParameters parameters, ref int errorCount) {
        CancelRequested = false;
        savedVideoFramesCount = 0;
        isSuccessful = true;

        // Duplicate channel ids make ToDictionary throw, which the general catch turns into the
        // conversion-error callback.
        var channelToName = ExportingChannels.ToDictionary(exportChannelInfo => exportChannelInfo.Id, exportChannelInfo => exportChannelInfo.Name);
        var savedFramesTotal = 0;

        for (var i = 0; i < ExportingChannels.Count; i++) {
            if (CancelRequested) break;

            var channelInfo = ExportingChannels[i];
            // Per-channel parameters are taken by index, so their order must match
            // ExportingChannels.
            var channelParameters = parameters.GetChannelParameters(i);

            RaiseStartedOneChannel(channelInfo.Id);

            using (var frameSaver = ArchiveExportFrameSaver.CreateArchiveExportFrameSaver(channelToName, channelParameters, _onRepresentVideoFrame)) {
                // savedFramesTotal carries the counts of earlier channels, so the reported count
                // is cumulative: 100 frames in the first file and 50 in the second report 150.
                ExportChannel(parameters, channelInfo.Id, frameSaver, savedFramesTotal, ref errorCount);

                savedFramesTotal += frameSaver.VideoFramesSaved;

                ClearSaveFramesQueue();

                if (!CancelRequested)
                    RaiseFinishedOneChannel(channelInfo.Id);
            }
        }
    }

    private void ExportAllChannelsToOneFile(ArchiveExportParameters parameters, ref int errorCount) {
        CancelRequested = false;
        savedVideoFramesCount = 0;
        isSuccessful = true;

        // A single saver receives every channel, so its VideoFramesSaved already accumulates
        // across channels and 0 is passed as the earlier count.
        using (var frameSaver = ArchiveExportFrameSaver.CreateArchiveExportFrameSaver(ExportingChannels.ToDictionary(exportChannelInfo => exportChannelInfo.Id, exportChannelInfo => exportChannelInfo.Name), parameters, _onRepresentVideoFrame)) {
            foreach (var channel in ExportingChannels) {
                RaiseStartedOneChannel(channel.Id);

                // Cancellation is not checked before each channel; after a cancel,
                // StartChannelExport still runs for the remaining channels, but their loop exits
                // at once.
                ExportChannel(parameters, channel.Id, frameSaver, 0, ref errorCount);

                ClearSaveFramesQueue();

                if (!CancelRequested)
                    RaiseFinishedOneChannel(channel.Id);
            }
        }
    }

    private void ClearSaveFramesQueue() {
        try {
            // Frames are disposed one by one before Clear. Errors are only logged because this
            // also runs inside a finally block.
            var framesInQueue = SaveFramesQueue.DequeueAll();
            if (framesInQueue != null) {
                foreach (var frameRef in framesInQueue) {
                    if (frameRef != null) frameRef.Dispose();
                }
            }

            SaveFramesQueue.Clear();
        } catch (Exception e) {
            LogHost.LogException(e, "dfkkfgmgfkk");
        }
    }

    private void ExportChannel(ArchiveExportParameters parameters, Guid channelId, ArchiveExportFrameSaver frameSaver, int previouslySavedFrames, ref int errorCount) {
        FrameStreamEnded = false;
        SaveFramesQueue.Clear();

        StartChannelExport(parameters, channelId);

        var rangeFinished = false;
        // Queued frames keep being drained after the stream ends or the range is passed, but a
        // cancel stops the loop at once.
        while ((!FrameStreamEnded || SaveFramesQueue.Count > 0) && !CancelRequested && (!rangeFinished || SaveFramesQueue.Count > 0)) {
            // A null dequeue just re-checks the loop condition. The using block disposes each
            // frame, including on continue.
            using (FrameRef frameRef = SaveFramesQueue.Dequeue(500)) {
                try {
                    var isSetExportRangeMustBeFinished = frameRef != null && (frameRef.FrameWrapper.TimeStamp > parameters.EndTime);

                    // Sound frames past EndTime are dropped.
                    if (frameRef == null || (isSetExportRangeMustBeFinished && frameRef.FrameWrapper.IsSoundFrame())) continue;

                    // Each consumed video frame asks the source for more, so fetching keeps pace
                    // with saving.
                    if (frameRef.FrameWrapper.IsVideoFrame()) RequestNextVideoFrames();

                    // The first video frame past EndTime marks the range done and is not saved.
                    if (isSetExportRangeMustBeFinished && !frameRef.FrameWrapper.IsSoundFrame()) {
                        rangeFinished = true;
                        continue;
                    }

                    var saveFrameStatus = frameSaver.SaveFrame(frameRef, previouslySavedFrames);

                    savedVideoFramesCount = previouslySavedFrames + frameSaver.VideoFramesSaved;

                    // Running out of space ends only this channel, and isSuccessful is left
                    // unchanged.
                    if (saveFrameStatus == SaveFrameStatus.NotEnoughSpace) break;
                } catch (Exception exception) {
                    LogHost.LogException(exception, "Unexpected error while export");
                    errorCount += 1;
                    // Errors are counted across the whole export, not per channel; the 351st
                    // failure aborts the export with the conversion-error callback.
                    if (errorCount > 350) throw new GardalorException();
                }
            }
        }
    }
}
