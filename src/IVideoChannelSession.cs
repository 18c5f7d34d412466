using System;
using Gardalor;

/// <summary>
/// One channel stream's session, holding separate writers for the main and alternative archive
/// frame queues; disposing it ends the session.
/// </summary>
public interface IVideoChannelSession : IDisposable
{
    Guid ChannelId { get; }
    Guid StreamId { get; }
    IQueueWriter<Gardalor.RealTimeFrameProviding.FrameRef> AltArchVideoFrameQueue { get; }
    IQueueWriter<Gardalor.RealTimeFrameProviding.FrameRef> MainArchVideoFrameQueue { get; }
}
