/*
 * Factory contract returning a ChannelHandle for a channel Guid and a DVR flag.
 */
using System;

public interface IChannelFactory
{
    ChannelHandle Create(bool isDvr, Guid channelId);
}
