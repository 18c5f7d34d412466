using System;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Defines lookup of a raw frames provider by channel id.
/// </summary>
public interface IRawFramesProviderLocator
{
    IRawFramesProvider FindRawFramesProvider(Guid channelId);
}
