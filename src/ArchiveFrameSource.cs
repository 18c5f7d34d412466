/*
 * Plays archived frames of one channel. TryConnect opens a blocking server connection for a frames
 * request built from the archive start time, direction, speed and search mode. ReceiveFrames then
 * reads objects one at a time, raises video and sound frames, and passes core events on as raw
 * events. A null read marks the connection for restart and ends the loop. Dependent frames whose
 * predecessor was not the last accepted frame are dropped.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Frames.Sound;
using Gardalor.Frames.Video;
using Gardalor.RealTimeFrameProviding;
using System.Threading;

public class ArchiveFrameSource : SubStreamChannelBase
{
    private ServerConnection _client;
    private volatile bool _needRestartConnection;
    /// <summary>
    /// Id of the last frame passed on; a dependent frame is accepted only if it points back to this
    /// id.
    /// </summary>
    private FrameId _prevFrameId;
    private readonly ArchiveSubStreamParameters _archiveSubParams;

    public ArchiveFrameSource(ConnectionParameters conParams, ArchiveSubStreamParameters subParams)
        : base(conParams, subParams)
    {
        _archiveSubParams = subParams;
    }

    protected override bool TryConnect()
    {
        var authInfo = AuthInfo.GetCurrent();
        var request = new ProxyDeviceArchiveFramesRequest(new ServerUrls(string.Empty), ChannelGuid, authInfo, _archiveSubParams.StartTime, _archiveSubParams.Forward, _archiveSubParams.Speed, _archiveSubParams.DvrSearchMode, false, false);
        _client = new ServerConnection(request) { UseBlockingMode = true };
        return true;
    }

    protected override void CloseConnection()
    {
        _client?.Dispose();
    }

    /// <summary>
    /// A null object from the server sets the restart flag, which stops ReceiveFrames. Other
    /// objects that are not wrappers, such as events, are returned unchanged.
    /// </summary>
    private object GetFrame()
    {
        var frame = _client.ReceiveObject();
        if (frame == null)
        {
            _needRestartConnection = true;
            return null;
        }
        if (frame is RawFrameWrapper)
            frame = GetFrame(frame as RawFrameWrapper);
        return frame;
    }

    private RawFrameWrapper GetFrame(RawFrameWrapper rawFrame)
    {
        // Example: key frame A is accepted, then B with PrevFrameId A is accepted. If C names a
        // frame that was never accepted, C is dropped and _prevFrameId stays B. Every later
        // dependent frame is then dropped until a non-dependent frame arrives.
        if (rawFrame.IsDependentFrame() && (!rawFrame.PrevFrameId.HasValue || _prevFrameId != rawFrame.PrevFrameId.Value))
        {
            return null;
        }
        _prevFrameId = rawFrame.Id;
        return rawFrame;
    }

    protected override void ReceiveFrames(CancellationToken cancellationToken)
    {
        // Cleared on each entry, so a restart caused by an earlier null read does not stop the
        // next loop at once.
        _needRestartConnection = false;
        var frame = GetFrame();

        while (!cancellationToken.IsCancellationRequested && !_needRestartConnection)
        {
            var rawFrame = frame as RawFrameWrapper;
            if (rawFrame != null)
            {
                var videoFrame = rawFrame.Frame as RawVideoFrame;
                if (videoFrame != null)
                    RaiseVideoFrame(videoFrame);
                else
                {
                    var soundFrame = rawFrame.Frame as RawSoundFrame;
                    if (soundFrame != null)
                        RaiseSoundFrame(soundFrame);
                }
            }
            else
            {
                // A dependent frame dropped by the chain check arrives here as null and is skipped
                // without setting the restart flag.
                var coreEvent = frame as CoreEvent;
                if (coreEvent != null) { OnNewRawEvent(coreEvent.RawEvent); }
            }
            frame = GetFrame();
        }
    }

    protected override string GetConnectionInfo()
    {
        return string.Empty;
    }
}
