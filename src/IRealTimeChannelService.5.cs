/*
 * Service returning a real-time camera channel for a channel id and auth info.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IRealTimeChannelService : Gardalor.IService
{
    RealTimeCameraChannel GetRtChannel(Guid channelId, AuthInfo authInfo);
}
