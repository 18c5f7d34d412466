using Gardalor.RealTimeFrameProviding;
using System;

public interface IRawFrameSourceLocator
{
    IRawFramesProvider FindRawFramesProvider(Guid channelId);
}
