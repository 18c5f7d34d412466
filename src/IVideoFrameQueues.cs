using Gardalor;
using Gardalor.RealTimeFrameProviding;
using System;

public interface IVideoFrameQueues : IDisposable
{
    Guid ChannelId { get; }
    Guid ArchiveId { get; }

    IQueueWriter<FrameRef> AltArchVideoFrameQueue { get; }
    IQueueWriter<FrameRef> MainArchVideoFrameQueue { get; }
}
