using System;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Defines a per-channel archive that writes frames, synchronizes and is notified of realtime
/// video.
/// </summary>
public interface IChannelArchive : IDisposable
{
    Guid ChannelId { get; }

    ArchiveTypes ArchiveType { get; }

    IArchive Archive { get; }

    /// <summary>
    /// Takes the last-seen provider, the frame writer, the frame source and the session id together
    /// for each write.
    /// </summary>
    void WriteFrame(ILastSeenProvider lastSeenProvider, IArchiveFrameWriter2 frameWriter, IFrameSource frameSource, Guid sessionId);

    void Synchronize();

    void NotifyAboutRealtimeVideoFrame(RawFrameWrapper rawFrame);
}
