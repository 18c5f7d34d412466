using System;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Сервис передачи событий между клиентами.
/// </summary>
public interface IRealTimeEventChannel {
    /// <summary>
    /// WriteEventAsync returns void despite its name, so callers cannot await it or observe whether
    /// it failed.
    /// </summary>
    bool IsConnected { get; }

    /// <summary>
    /// Добавить событие в Лог.
    /// </summary>
    /// <param name="coreEvent">Событие</param>
    void WriteEventAsync(CoreEvent coreEvent);

    /// <summary>
    /// Each writer is chosen by archive type and channel together.
    /// </summary>
    IFrameWriter GetFrameWriter(ArchiveTypes archiveType, Guid channelId);
    IMatchable EventQueue { get; }

    /// <summary>
    /// Method form next to the EventQueue property; each call goes through the implementation
    /// rather than reading one stored value.
    /// </summary>
    IMatchable OpenEventQueue();
}
