/*
 * Disposable pair of archives, main and alternate, each exposing its id and a writer queue for
 * FrameRef video frames.
 */
using System;

using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IArchiveQueues : IDisposable
{
    Guid AltArchiveId { get; }

    Guid MainArchiveId { get; }

    IQueueWriter<FrameRef> AltArchVideoFrameQueue { get; }

    IQueueWriter<FrameRef> MainArchVideoFrameQueue { get; }
}
