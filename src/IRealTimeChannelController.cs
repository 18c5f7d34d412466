/*
 * Service with logging that executes channel commands and returns the real-time camera channel for
 * an id.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IRealTimeChannelController: IService, ILoggingService  {
	void ExecuteChannelCommand(ChannelCommand channelCommand);
	RealTimeCameraChannel GetRealTimeCameraChannel(Guid channelId);
}
