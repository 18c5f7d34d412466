/*
 * Creates a channel instance for a channel id together with an isDvr flag.
 */
using System;

public interface IChannelFactory
{
    IChannelInstance Create(bool isDvr, Guid channelId);
}
