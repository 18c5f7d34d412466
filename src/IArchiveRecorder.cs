using System;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Интерфейс записи видео
/// </summary>
public interface IArchiveRecorder
{
    /// <summary>
    /// Требуется ли запись архива
    /// </summary>
    bool IsRecording { get; }

    /// <summary>
    /// Объект работы с архивом камеры
    /// </summary>
    IMatchable EventsStream { get; }

    /// <summary>
    /// Записать событие в архив
    /// </summary>
    void WriteEventAsync(CoreEvent coreEvent);

    /// <summary>
    /// Получить буфер архива
    /// </summary>
    IAsyncFrameWriter GetFrameWriter(Gardalor.NewArchive.ArchiveTypes archiveType, Guid archiveId);

    /// <summary>
    /// Получить объект записи событий
    /// </summary>
    IMatchable GetEventWriter();
}
