/*
 * Service that returns a real-time camera channel for a channel id and auth info.
 */
using System;

using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IChannelProvider : IService
{
    RealTimeCameraChannel GetRtChannel(Guid channelId, AuthInfo authInfo);
}
