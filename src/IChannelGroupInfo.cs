/*
 * Named set of channel groups, mapping a Guid key to a list of channel Guids.
 */
using System;
using System.Collections.Generic;

public interface IChannelGroupInfo
{
    string GroupName { get; }
    Dictionary<Guid, List<Guid>> ChannelGroups { get; }
}
