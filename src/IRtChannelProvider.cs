/*
 * Service that returns the real-time camera channel for a channel Guid and auth info.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IRtChannelProvider : IService
{
    RealTimeCameraChannel GetRtChannel(Guid channelId, AuthInfo authInfo);
}
