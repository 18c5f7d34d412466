/*
 * A disposable holder of two writable queues of frame references for archiving. One queue is for
 * the main source and one for the alternate source, each paired with its own id.
 */
using System;

public interface IFrameQueueHolder : IDisposable
{
    Guid MainSourceId { get; }

    Guid AltSourceId { get; }

    Gardalor.IQueueWriter<Gardalor.RealTimeFrameProviding.FrameRef> AltArchVideoFrameQueue { get; }

    Gardalor.IQueueWriter<Gardalor.RealTimeFrameProviding.FrameRef> MainArchVideoFrameQueue { get; }
}
