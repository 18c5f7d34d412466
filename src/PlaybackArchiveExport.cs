/*
 * Feeds the base export worker from an archive frame provider: each channel gets a fresh provider,
 * created by the injected factory, whose FrameReceived event pushes frame copies into the shared
 * save queue. A provider may work step by step, where a new batch is requested each time the
 * worker dequeues a video frame, or it may play continuously. An item with no frame marks the end
 * of a channel's data through NoMoreFrames, and stopping the export also stops the active
 * provider.
 */
using System;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public class PlaybackArchiveExport : ArchiveExportWorkerBase
{
    private IArchiveFrameProvider _frameProvider;
    private readonly IFrameSourceFactory _providerFactory;

    public PlaybackArchiveExport(IFrameFactory frameDecodingService,
                                 Action<ExportFinishedEventArgs> exportFinishedSuccessfully,
                                 Action<ExportArchiveErrorType> showError,
                                 Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame,
                                 Action<Guid> onFinishedOneChannel,
                                 Action<Guid> onStartedOneChannel,
                                 IFrameSourceFactory providerCreator)
        :
        base(frameDecodingService, exportFinishedSuccessfully, showError, onRepresentVideoFrame, onFinishedOneChannel, onStartedOneChannel)
    {
        _providerFactory = providerCreator;
    }

    protected override void StartChannelFrames(ArchiveExportRequest args, Guid exportChannelId)
    {
        // Stops the previous channel's provider before replacing it, so two providers never feed
        // the queue at once.
        StopProvider();
        // Later batch requests in RequestNextVideoFrames use this channel's arguments.
        CurrentTask = args;

        var item = args.sourceItems.Find(i => i.Id == exportChannelId);
        // IsDvr selects the main archive partition as the frame source.
        bool useMainArchivePartition = item.IsDvr;

        IArchiveFrameProvider provider = _providerFactory.Create(useMainArchivePartition, exportChannelId, false);
        provider.FrameReceived += OnFrameReceived;

        _frameProvider = provider;
        // A step-by-step provider is only primed with the first batch here; later batches come
        // from RequestNextVideoFrames. A non-step provider streams on its own from fromDate.
        if (provider.IsStepByStep)
        {
            provider.RequestNextFrames(true, 1, false, args.isFullExport, 32, NetworkHelper.DefaultChunkSize, SearchTypes.GreaterOrEqual, args.fromDate, false, false, false);
        }
        else
        {
            provider.Play(true, 2, true, args.isFullExport, NetworkHelper.DefaultChunkSize, args.fromDate, false, false, false, SearchTypes.GreaterOrEqual);
        }
    }

    protected override void RequestNextVideoFrames()
    {
        // Does nothing for continuous providers, or before any channel has started.
        if (_frameProvider != null && _frameProvider.IsStepByStep)
        {
            _frameProvider.RequestNextFrames(
                true, 1, false,
                CurrentTask.isFullExport, 32,
                NetworkHelper.DefaultChunkSize, SearchTypes.GreaterOrEqual,
                CurrentTask.fromDate, false, false, false);
        }
    }

    protected void EnqueueFrame(ArchiveDataItem item)
    {
        try
        {
            // Frames arriving after a stop, after end of data, or as null items are dropped, so
            // nothing is queued once the worker may have stopped draining.
            if (StopRequested || NoMoreFrames || item == null)
            {
                return;
            }

            if (item.frame != null)
            {
                // The worker's using block disposes this copy after saving or skipping it.
                SaveFramesQueue.Enqueue(item.frame.GetCopy());
            }
            else
            {
                NoMoreFrames = true;
            }
        }
        catch (Exception exc)
        {
            ErrorLogger.LogError(exc, "sfdksfklsdk");
            // A failed enqueue ends the channel; the worker still saves the frames already queued.
            NoMoreFrames = true;
        }
    }

    public override void StopExport()
    {
        base.StopExport();
        // Stopping the provider as well as setting the flags halts frame delivery into the queue.
        StopProvider();
    }

    private void StopProvider()
    {
        try
        {
            if (_frameProvider != null)
            {
                _frameProvider.Stop();
            }
        }
        catch (Exception exc)
        {
            ErrorLogger.LogError(exc, "dffdgfgd");
        }
    }

    private void OnFrameReceived(Guid channelId, ArchiveDataItem item)
    {
        EnqueueFrame(item);
    }
}
