/*
 * Looks up the raw frame provider for a given channel id.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public interface IRawFramesProviderLocator
{
    IRawFramesProvider FindRawFramesProvider(Guid channelId);
}
