/*
 * Looks up the raw frames provider for a given channel identifier.
 */
#region

using Gardalor.RealTimeFrameProviding;
using System;

#endregion

public interface IFrameProviderLocator
{
    IRawFramesProvider FindRawFramesProvider(Guid channelId);
}
