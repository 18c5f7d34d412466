/*
 * Supplies channel Guid lists by source (user, group, device, layout, favorites), plus counts
 * keyed by string.
 */
using System;
using System.Collections.Generic;

public interface IChannelIdProvider
{
    List<Guid> GetUserChannelIds();
    List<Guid> GetGroupChannelIds();
    List<Guid> GetDeviceChannelIds();
    List<Guid> GetLayoutChannelIds();
    Dictionary<string, int> GetChannelCounts();
    List<Guid> GetFavoriteChannelIds();
}
