/*
 * Per-channel raw frame sink that can also attach a queue writer.
 */
using System;
using Gardalor;
using Gardalor.Frames;

public interface IRawFrameSink : IService
{
    void PushRawFrame(Guid channelId, RawFrame frame);
    void AttachFrameQueue(Guid channelId, IQueueWriter<RawFrame> frameQueue);
}
