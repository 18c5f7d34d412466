/*
 * Pairs a main archive and an alternate archive, each with its own id and its own writer queue of
 * video frame references.
 */
using System;
using Gardalor;
using RealTimeFrameProviding = Gardalor.RealTimeFrameProviding;

public interface IDualArchiveChannel : IDisposable
{
    Guid AltArchiveId { get; }
    Guid MainArchiveId { get; }
    IQueueWriter<RealTimeFrameProviding.FrameRef> AltArchVideoFrameQueue { get; }
    IQueueWriter<RealTimeFrameProviding.FrameRef> MainArchVideoFrameQueue { get; }
}
