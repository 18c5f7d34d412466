using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Часть потока формирования архива реплики кадров
/// </summary>
public interface IArchiveFrameQueues : IDisposable
{
    /// <summary>
    /// Идентификатор основного архива
    /// </summary>
    Guid MainArchiveId { get; }

    /// <summary>
    /// Идентификатор альтернативного архива
    /// </summary>
    Guid AltArchiveId { get; }

    /// <summary>
    /// Очередь видео кадров в архив
    /// </summary>
    IQueueWriter<FrameRef> AltArchVideoFrameQueue { get; }

    /// <summary>
    /// Очередь видео кадров в архив
    /// </summary>
    IQueueWriter<FrameRef> MainArchVideoFrameQueue { get; }
}
