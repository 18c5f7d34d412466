/*
 * Supplies lists of channel ids grouped by state (active, recording, alarm, motion and favourite)
 * plus counters keyed by name.
 */
using System.Collections.Generic;
using System;

public interface IChannelListProvider
{
    List<Guid> GetActiveChannelIds();
    List<Guid> GetRecordingChannelIds();
    List<Guid> GetAlarmChannelIds();
    List<Guid> GetMotionChannelIds();
    Dictionary<String, Int32> GetChannelCounters();
    List<Guid> GetFavoriteChannelIds();
}
