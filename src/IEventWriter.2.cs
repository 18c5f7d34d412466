using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using System;

public interface IEventWriter
{
    bool IsConnected { get; }

    IEquivalentItem Queue { get; }
    /// <summary>
    /// Writes the event asynchronously, so a return does not mean the event is stored.
    /// </summary>
    void WriteEventAsync(CoreEvent coreEvent);
    /// <summary>
    /// Получить архив по типу и идентификатору камеры.
    /// </summary>
    /// <param name="type">Тип архива.</param>
    /// <param name="channelId">Идентификатор камеры.</param>
    IFrameWriter GetArchive(ArchiveTypes type, Guid channelId);

    /// <summary>
    /// Creates a new queue. The Queue property exposes the current queue.
    /// </summary>
    IEquivalentItem CreateQueue();
}
