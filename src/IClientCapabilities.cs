/*
 * Service contract returning a real-time camera channel for a channel id and authentication info.
 */
using System;

using Gardalor;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;


public interface IClientCapabilities : IService
{
    RealTimeCameraChannel GetRtChannel(Guid channelId, AuthInfo authInfo);
}
