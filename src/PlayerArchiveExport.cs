/*
 * Feeds ArchiveExportBase from an archive player. StartChannelPlayback creates a player for each
 * channel whose FrameReceived events push frames into SaveFramesQueue through EnqueueFrame, and
 * RequestMoreFrames asks the playing player for the next batch. An event without a frame marks the
 * end of the source, and stopping the export also stops the player.
 */
using System;
using System.Linq;
using Gardalor.Action_;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public class PlayerArchiveExport : ArchiveExportBase
{
    private IArchivePlayer _player;

    private readonly IFrameProviderFactory _providerCreator;

    public PlayerArchiveExport(
        IFrameFactory frameDecodingService,
        Action<ProviderInfo> exportFinishedSuccessfully,
        Action<ExportArchiveErrorType> showError,
        Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame,
        Action<Guid> onFinishedOneChannel,
        Action<Guid> onStartedOneChannel,
        IFrameProviderFactory providerCreator)
        : base(frameDecodingService, exportFinishedSuccessfully, showError, onRepresentVideoFrame, onFinishedOneChannel, onStartedOneChannel)
    {
        _providerCreator = providerCreator;
    }

    protected override void StartChannelPlayback(ArchiveExportOptions options, Guid channelId)
    {
        // The previous channel's player is stopped before a new one replaces it.
        StopPlayer();
        // Later batch requests in RequestMoreFrames use this channel's options.
        request = options;

        bool isDvr = options.Entries.Find(entry => entry.Id == channelId).IsDvr;

        _player = _providerCreator.Create(isDvr, channelId, false);
        // The handler ignores the id and passes the data to EnqueueFrame.
        _player.FrameReceived += (id, frameData) => EnqueueFrame(frameData);

        TimeInterval interval = options.Entries.First(entry => entry.Id == channelId).ExportUtcTimeInterval;

        // If the new player already plays, it only requests frames from the interval start;
        // otherwise playback starts there.
        if (_player.IsPlaying)
        {
            _player.RequestNextFrames(true, 1d, false, options.AllowOverwrite, 32, HttpHelper.DefaultBufferSize,
                SearchTypes.GreaterOrEqual, interval.TimeFrom, false, false, false);
            return;
        }

        _player.Play(true, 2d, true, options.AllowOverwrite, HttpHelper.DefaultBufferSize, interval.TimeFrom,
            false, false, false, SearchTypes.GreaterOrEqual);
    }

    protected override void RequestMoreFrames(DateTime fromTime)
    {
        if (_player != null && _player.IsPlaying)
        {
            _player.RequestNextFrames(true, 1d, false, request.AllowOverwrite, 32, HttpHelper.DefaultBufferSize,
                SearchTypes.GreaterOrEqual, fromTime, false, false, false);
        }
    }

    protected void EnqueueFrame(FrameRequestDataWithLink frameData)
    {
        try
        {
            // Frames that arrive after a stop or after the end was signalled are dropped.
            if (stopRequested || noMoreFrames || frameData == null)
                return;

            // The queued object is GetCopy's result, which the worker disposes after saving.
            if (frameData.frame != null)
                SaveFramesQueue.Enqueue(frameData.frame.GetCopy());
            else
                noMoreFrames = true;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "sfdksfklsdk");
            // An enqueue error ends the channel, so ExportChannel finishes once the queue is
            // drained.
            noMoreFrames = true;
        }
    }

    public override void RequestStop()
    {
        base.RequestStop();

        // Also stops the player so that no further frames arrive.
        StopPlayer();
    }

    private void StopPlayer()
    {
        try
        {
            if (_player != null)
                _player.Stop();
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "dffdgfgd");
        }
    }
}
