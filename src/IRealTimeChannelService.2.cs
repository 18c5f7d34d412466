/*
 * Gets a real-time camera channel by Guid for the given auth info.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IRealTimeChannelService : IService
{
    RealTimeCameraChannel GetRtChannel(Guid channelId, AuthInfo authInfo);
}
