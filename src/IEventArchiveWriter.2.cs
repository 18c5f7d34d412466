using System;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Defines an event archive writer with connection state, sessions, asynchronous event writing and
/// opening of archive queues.
/// </summary>
public interface IEventArchiveWriter
{
    bool IsConnected { get; }

    ISelfComparable Session { get; }

    void WriteEventAsync(CoreEvent coreEvent);

    /// <summary>
    /// Returns a frame writer queue for one archive type and channel.
    /// </summary>
    IFrameWriterQueue OpenArchive(ArchiveTypes archiveType, Guid channelId);

    ISelfComparable GetCurrentSession();
}
