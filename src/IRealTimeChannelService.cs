/*
 * Service that runs channel commands and returns real-time camera channels by id; it is also a
 * logger provider.
 */
using System;
using Gardalor.RealTimeFrameProviding;

public interface IRealTimeChannelService : Gardalor.IService, ILoggerProvider
{
	void ExecuteChannelCommand(ChannelCommand channelCommand);
	RealTimeCameraChannel GetRealTimeCameraChannel(Guid channelId);
}
