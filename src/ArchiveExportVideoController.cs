/*
 * Feeds frames for one channel at a time into the export loop of ArchiveExportWorkerBase.
 * StartChannelExport stops the previous player, creates a new one from the factory, subscribes to
 * its frames and starts it. An attached player gets an explicit batch request; any other player is
 * started with Play from the same start time. Each delivered frame is copied into SaveFramesQueue,
 * and a null frame marks end of stream. The base loop calls RequestMoreVideoFrames after each
 * video frame it dequeues, which pulls the next batch.
 */
using System;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public class ArchiveExportVideoController : ArchiveExportWorkerBase
{
    /// <summary>
    /// Replaced on every StartChannelExport call; ClearPreviousDataPart stops the one it replaces.
    /// </summary>
    private IVideoPlayer _archiveExportVideoRepresenter;
    private readonly IFrameProviderFactory _providerCreator;

    public ArchiveExportVideoController(
        IFrameFactoryService frameDecodingService, 
        Action<int> onSuccessFinished,
        Action<ExportArchiveErrorType> showError,
        Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame,
        Action<Guid> onFinishedOneChannel,
        Action<Guid> onStartedOneChannel,
        IFrameProviderFactory providerCreator
        ) : base(frameDecodingService, onSuccessFinished, showError, onRepresentVideoFrame, onFinishedOneChannel, onStartedOneChannel)
    {
        _providerCreator = providerCreator;
    }

    protected override void StartChannelExport(ArchiveExportParameters archiveExportArgs, Guid key)
    {
        ClearPreviousDataPart();
        // Later batch requests in RequestMoreVideoFrames use this channel's arguments.
        ExportRequest = archiveExportArgs;

        var anIsFace = archiveExportArgs.ExportChannelsData.Find(p => p.Id == key).IsVideoOn;
        _archiveExportVideoRepresenter = _providerCreator.Create(anIsFace, key, false);
        // The handler is attached before the player is started, so frames delivered as soon as it
        // starts reach the queue.
        _archiveExportVideoRepresenter.NewFrameEvent += RepresenterNewVideoFrame;
        if (_archiveExportVideoRepresenter.IsAttached)
        {
            _archiveExportVideoRepresenter.RequestNextFrames(true, 1, false, archiveExportArgs.ExportSoundFramesArchives, 32, HttpHelper.PushHeaderLength, SearchTypes.GreaterOrEqual, archiveExportArgs.StartTime, false, false, false);
            return;
        }
        _archiveExportVideoRepresenter.Play(true, 2, true, archiveExportArgs.ExportSoundFramesArchives, HttpHelper.PushHeaderLength, archiveExportArgs.StartTime, false, false, false, SearchTypes.GreaterOrEqual);
    }

    protected override void RequestMoreVideoFrames()
    {
        // Does nothing before the first channel starts or when the player is not attached, because
        // such a player was started with Play instead.
        if (_archiveExportVideoRepresenter != null)
        {
            if (_archiveExportVideoRepresenter.IsAttached)
            {
                _archiveExportVideoRepresenter.RequestNextFrames(true, 1, false, ExportRequest.ExportSoundFramesArchives, 32, HttpHelper.PushHeaderLength, SearchTypes.GreaterOrEqual,
                    ExportRequest.StartTime, false, false, false);
            }
        }
    }

    protected void EnqueueFrame(ArchiveFrameItem wrapper)
    {
        try
        {
            // Frames arriving after a stop or after end of stream are dropped, so nothing is added
            // while the base class drains and disposes the queue.
            if (StopRequested || StreamEnded || wrapper == null) return;
            // An item without a frame is the end-of-stream marker that lets the base loop exit
            // once the queue is empty. Otherwise the result of GetCopy is queued, and the consumer
            // disposes it in a using block or in ClearQueue.
            if (wrapper.frame != null)
            {
                SaveFramesQueue.Enqueue(wrapper.frame.GetCopy());
            }
            else
                StreamEnded = true;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "sfdksfklsdk");

            // Any failure also ends the stream, so the save loop stops waiting for frames instead
            // of polling with 500 ms dequeues.
            StreamEnded = true;
        }
    }

    public override void StopExport()
    {
        // The base sets StopRequested before the player is stopped, so late frames are already
        // rejected by EnqueueFrame.
        base.StopExport();

        ClearPreviousDataPart();
    }

    private void ClearPreviousDataPart()
    {
        try
        {
            if (_archiveExportVideoRepresenter != null)
                _archiveExportVideoRepresenter.Stop();
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "dffdgfgd");
        }
    }

    private void RepresenterNewVideoFrame(Guid channelId, ArchiveFrameItem frameItem)
    {
        EnqueueFrame(frameItem);
    }
}
