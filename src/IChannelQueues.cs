/*
 * Disposable contract that identifies a channel and its recorder by Guid and exposes two writable
 * queues of frame references, one main and one alternate.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IChannelQueues : IDisposable
{
	Guid ChannelId { get; }
	Guid RecorderId { get; }
	IQueueWriter<FrameRef> AltArchVideoFrameQueue { get; }
	IQueueWriter<FrameRef> MainArchVideoFrameQueue { get; }
}
