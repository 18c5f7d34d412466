/*
 * Service that routes raw frames per channel and accepts a raw-frame queue writer per channel.
 */
using System;
using Gardalor;
using Gardalor.Frames;

public interface IFrameRouter : IService
{
    void RouteFrame(Guid channelId, RawFrame frame);
    void SetFrameQueue(Guid channelId, IQueueWriter<RawFrame> queue);
}
