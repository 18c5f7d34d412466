/*
 * Channel controller service contract that runs channel commands and returns real-time camera
 * channels by Guid.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IRealTimeChannelHost : IService, IChannelController
{
    void ExecuteChannelCommand(ChannelCommand channelCommand);

    RealTimeCameraChannel GetRealTimeCameraChannel(Guid channelId);
}
