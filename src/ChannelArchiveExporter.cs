/*
 * Feeds the base exporter from a player created for each channel. StartChannelExport builds a
 * fresh player, subscribes to its frames and starts reading at the export start time. Each
 * received frame is copied into SaveFramesQueue, and RequestNextVideoFrames asks for more as video
 * frames are consumed. A wrapper with no frame marks the end of the stream.
 */
using System;
using System.Collections.Generic;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Archiving;

public class ChannelArchiveExporter : ArchiveExporterBase {
    private IVideoPlayer player;
    private readonly IChannelFactory channelFactory;

    public ChannelArchiveExporter(List<ChannelInfo> exportingChannels,
                                  Action<int> onSuccessFinished,
                                  Action onErrorWhenConvertation,
                                  Action onErrorWhenCreatingExportFile,
                                  Action<RawFrameWrapper, Guid, int> onRepresentVideoFrame,
                                  Action<Guid> onFinishedOneChannel,
                                  Action<Guid> onStartedOneChannel,
                                  IChannelFactory providerCreator)
        : base(exportingChannels, onSuccessFinished, onErrorWhenConvertation, onErrorWhenCreatingExportFile, onRepresentVideoFrame, onFinishedOneChannel, onStartedOneChannel) {
        channelFactory = providerCreator;
    }

    protected override void StartChannelExport(ArchiveExportParameters parameters, Guid channelId) {
        // The previous channel's player is stopped before it is replaced.
        StopPlayer();
        bool isDvr = ExportingChannels.Find(channel => channel.Id == channelId).IsDvr;
        player = channelFactory.Create(isDvr, channelId);
        player.FrameReceived += OnPlayerFrameReceived;

        // A player that is already playing is asked for frames from StartTime instead of being
        // started again.
        if (player.IsPlaying) {
            player.RequestNextFrames(true,
                                     1d,
                                     false,
                                     parameters.LoadSound,
                                     32,
                                     WebUtilities.MinBufferSize,
                                     SearchTypes.GreaterOrEqual,
                                     parameters.StartTime,
                                     false,
                                     false,
                                     false);
            return;
        }

        player.Play(true,
                    2d,
                    true,
                    parameters.LoadSound,
                    WebUtilities.MinBufferSize,
                    parameters.StartTime,
                    false,
                    false,
                    false,
                    SearchTypes.GreaterOrEqual);
    }

    protected override void RequestNextVideoFrames() {
        if (player != null && player.IsPlaying) {
            // Sends the same request as the already-playing branch of StartChannelExport, using
            // the stored exportParameters. Does nothing when no player exists or the player has
            // stopped.
            player.RequestNextFrames(true,
                                     1d,
                                     false,
                                     exportParameters.LoadSound,
                                     32,
                                     WebUtilities.MinBufferSize,
                                     SearchTypes.GreaterOrEqual,
                                     exportParameters.StartTime,
                                     false,
                                     false,
                                     false);
        }
    }

    protected void EnqueueFrame(ReferencedFrame referencedFrame) {
        try {
            // Frames that arrive after a cancel or after the end of the stream are dropped.
            if (CancelRequested || FrameStreamEnded || referencedFrame == null) return;

            if (referencedFrame.frame != null) {
                // The result of GetCopy is queued, not the incoming frame itself.
                SaveFramesQueue.Enqueue(referencedFrame.frame.GetCopy());
            } else {
                // A wrapper without a frame means the source has ended; ExportChannel then drains
                // the queue and returns.
                FrameStreamEnded = true;
            }
        } catch (Exception e) {
            LogHost.LogException(e, "sfdksfklsdk");
            // A failure to enqueue also ends the stream, so the export loop can finish instead of
            // waiting.
            FrameStreamEnded = true;
        }
    }

    public override void Cancel() {
        base.Cancel();
        // The flags are set before the player is stopped, so frames that still arrive are dropped
        // by EnqueueFrame.
        StopPlayer();
    }

    private void StopPlayer() {
        try {
            if (player != null)
                player.Stop();
        } catch (Exception e) {
            LogHost.LogException(e, "dffdgfgd");
        }
    }

    private void OnPlayerFrameReceived(Guid channelId, ReferencedFrame referencedFrame) {
        EnqueueFrame(referencedFrame);
    }
}
