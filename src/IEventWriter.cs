using System;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Интерфейс для записи событий и чтения архива.
/// </summary>
public interface IEventWriter
{
    /// <summary>
    /// Writes the event.
    /// </summary>
    /// <param name="coreEvent">The core event.</param>
    void WriteEventAsync(CoreEvent coreEvent);

    bool IsConnected { get; }

    /// <summary>
    /// EventQueue exposes an existing queue, while CreateEventQueue produces a further one.
    /// </summary>
    IEventQueue EventQueue { get; }

    /// <summary>
    /// A reader is opened per archive type and channel id pair.
    /// </summary>
    IArchiveReader OpenArchiveReader(ArchiveTypes archiveType, Guid channelId);

    IEventQueue CreateEventQueue();
}
