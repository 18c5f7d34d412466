using System;
using Gardalor.RealTimeFrameProviding;

public interface IChannelCommandExecutor : Gardalor.IService, ILoggerHolder
{
	void ExecuteChannelCommand(ChannelCommand channelCommand);

	RealTimeCameraChannel GetRealTimeCameraChannel(Guid channelId);
}
