/*
 * Factory contract returning an IVideoPlayer for a channel id, with a boolean isDvr flag passed
 * in.
 */
using System;

public interface IChannelFactory
{
	IVideoPlayer Create(bool isDvr, Guid channelId);
}
