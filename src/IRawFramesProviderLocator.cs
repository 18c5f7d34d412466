/*
 * Finds the raw frames provider for a channel id.
 */
using Gardalor.RealTimeFrameProviding;
using System;

public interface IRawFramesProviderLocator
{
	IRawFramesProvider FindRawFramesProvider(Guid channelId);
}
