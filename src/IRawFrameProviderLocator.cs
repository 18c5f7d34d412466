/*
 * Finds the raw frames provider for a given channel id.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public interface IRawFrameProviderLocator
{
    IRawFramesProvider FindRawFramesProvider(Guid channelId);
}
