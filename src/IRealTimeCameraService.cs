/*
 * A logging service that runs channel commands and returns the live channel object for a channel
 * id.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IRealTimeCameraService: IService, ILoggingService
{
    void ExecuteChannelCommand(ChannelCommand channelCommand);
    RealTimeCameraChannel GetRealTimeCameraChannel(Guid channelId);
}
