using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// The main and alternative archives each get their own stream id and FrameRef queue; producers
/// write only through IQueueWriter.
/// </summary>
public interface IVideoQueues : IDisposable
{
    /// <summary>
    /// Идентификатор основного потока.
    /// </summary>
    Guid SessionId { get; }

    /// <summary>
    /// Идентификатор альтернативного потока.
    /// </summary>
    Guid AltStreamId { get; }

    /// <summary>
    /// Очередь кадров для записи в альтернативный видеоархив.
    /// </summary>
    IQueueWriter<FrameRef> AltArchVideoFrameQueue { get; }

    /// <summary>
    /// Очередь кадров для записи в основной видеоархив.
    /// </summary>
    IQueueWriter<FrameRef> MainArchVideoFrameQueue { get; }
}
