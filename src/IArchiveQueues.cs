/*
 * Disposable pair of frame-reference queue writers, for main and alternative archive video, tied
 * to a client id and an owner id.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IArchiveQueues : IDisposable
{
    IQueueWriter<FrameRef> AltArchVideoFrameQueue { get; }
    IQueueWriter<FrameRef> MainArchVideoFrameQueue { get; }
    Guid ClientId { get; }
    Guid OwnerId { get; }
}
