/*
 * Per-channel archive endpoint that exposes its channel id, archive type and current frame writer.
 * It records events and receives realtime video frames.
 */
using System;
using Gardalor;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public interface IArchiveChannel : IDisposable
{
    void Synchronize();
    Guid ChannelId { get; }

    IFrameWriter CurrentArchiveInfo { get; }
    ArchiveTypes ArchiveType { get; }

    /// <summary>
    /// The expiration provider and archive writer are supplied per call.
    /// </summary>
    void RecordEvent(IExpirationProvider expirationProvider,
        IArchiveWriter archiveWriter, ArchiveFrameInfo frameInfo,
        Guid eventId);

    void NotifyAboutRealtimeVideoFrame(RawFrameWrapper rawFrame);
}
