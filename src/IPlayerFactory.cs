/*
 * Creates an IVideoPlayer for a channel id and an isDvr flag.
 */
using System;

public interface IPlayerFactory
{
    IVideoPlayer Create(bool isDvr, Guid channelId);
}
