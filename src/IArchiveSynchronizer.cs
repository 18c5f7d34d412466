using System;
using Gardalor.NewArchive;

/// <summary>
/// Интерфейс работы с архивом камеры
/// </summary>
public interface IArchiveSynchronizer : IDisposable
{
    /// <summary>
    /// Идентификатор канала формирования архива
    /// </summary>
    Guid ArchiveId { get; }

    /// <summary>
    /// Вид архива
    /// </summary>
    ArchiveTypes ArchiveType { get; }

    /// <summary>
    /// Кольцевой буфер
    /// </summary>
    IAsyncFrameWriter FrameWriter { get; }

    /// <summary>
    /// Заполнение информации архива
    /// </summary>
    void Initialize(INullableTimeProvider timeProvider, IArchiveFrameWriter archiveWriter, IFrameStream frameStream, Guid sourceId);

    /// <summary>
    /// Запуск архива
    /// </summary>
    void Synchronize();

    /// <summary>
    /// Уведомить в получении нового кадра
    /// </summary>
    void NotifyAboutRealtimeVideoFrame(Gardalor.RealTimeFrameProviding.RawFrameWrapper rawFrame);
}
