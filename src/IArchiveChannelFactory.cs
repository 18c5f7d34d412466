using System;

public interface IArchiveChannelFactory
{
    IVideoPlayer Create(bool isDvr, Guid channelId);
}
