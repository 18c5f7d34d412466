/*
 * Exposes the channel ids and the video frame queue writers for a main archive and an alternate
 * archive, disposed as one unit.
 */
using System;

using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IArchiveVideoQueues : IDisposable
{
	Guid AltArchChannelId
	{
		get;
	}

	Guid MainArchChannelId
	{
		get;
	}

	IQueueWriter<FrameRef> AltArchVideoFrameQueue
	{
		get;
	}

	IQueueWriter<FrameRef> MainArchVideoFrameQueue
	{
		get;
	}
}
