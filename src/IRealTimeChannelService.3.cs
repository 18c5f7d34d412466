/*
 * Service returning a real-time camera channel for a channel id and auth information.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IRealTimeChannelService : IService
{
    RealTimeCameraChannel GetRtChannel(Guid channelId, AuthInfo authInfo);
}
