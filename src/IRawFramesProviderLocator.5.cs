/*
 * Looks up the raw frames provider for a given channel id.
 */
using Gardalor.RealTimeFrameProviding;
using System;

public interface IRawFramesProviderLocator
{
    IRawFramesProvider FindRawFramesProvider(Guid channelId);
}
