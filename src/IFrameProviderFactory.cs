/*
 * Creates per-channel archive players and, with a place index, archive navigators.
 */
using System;

public interface IFrameProviderFactory
{
    IArchivePlayer Create(bool isDvr, Guid channelId, bool enableArchiveCache);
    IArchiveNavigator CreateProviderForExpert(bool isDvr, Guid channelId, int placeIndex, bool enableArchiveCache);
}
