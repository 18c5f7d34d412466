/*
 * Creates an IVideoPlayer for a channel Guid, with an isDvr flag as the second input.
 */
using System;

public interface IRecorderFactory
{
    IVideoPlayer Create(bool isDvr, Guid channelId);
}
