/*
 * Logger-providing service that runs channel commands and returns the real-time camera channel for
 * an id.
 */
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using System;

public interface IRealTimeChannelHost : IService, ILoggerProvider
{
	void ExecuteChannelCommand(ChannelCommand channelCommand);
	RealTimeCameraChannel GetRealTimeCameraChannel(Guid channelId);
}
