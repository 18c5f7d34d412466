/*
 * Creates archive players or expert search providers from a channel, a DVR flag and a cache
 * setting.
 */
using System;

public interface IFrameSourceFactory
{
    IArchivePlayer Create(bool isDvr, Guid channelId, bool enableArchiveCache);
    IArchiveSearch CreateProviderForExpert(bool isDvr, Guid channelId, int placeIndex,
        bool enableArchiveCache);
}
