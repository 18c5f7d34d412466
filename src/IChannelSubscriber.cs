/*
 * Subscribes from a FrameChunk and checks whether a given channel and stream index are subscribed.
 */
using System;
using Gardalor;

public interface IChannelSubscriber {
	void Subscribe(FrameChunk chunk);
	bool IsSubscribed(Guid channelId, int streamIndex);
}
