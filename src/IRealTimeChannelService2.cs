/*
 * A service returning the real-time camera channel for a channel id and auth info.
 */
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using System;

public interface IRealTimeChannelService2 : IService
{
    RealTimeCameraChannel GetRtChannel(Guid channelId, AuthInfo authInfo);
}
