/*
 * Disposable contract exposing primary and secondary stream ids and writers for the main and
 * alternate archive video frame queues.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using System;

public interface IArchiveFrameQueues : IDisposable
{
    Guid PrimaryStreamId { get; }
    Guid SecondaryStreamId { get; }
    IQueueWriter<FrameRef> AltArchVideoFrameQueue { get; }
    IQueueWriter<FrameRef> MainArchVideoFrameQueue { get; }
}
