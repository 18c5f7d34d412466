/*
 * Looks up the raw frames provider for a channel id.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public interface IRawFramesProviderLocator {
	IRawFramesProvider FindRawFramesProvider(Guid channelId);
}
