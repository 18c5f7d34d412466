/*
 * Named group holding a dictionary from Guid keys to lists of Guids.
 */
using System;
using System.Collections.Generic;

public interface IChannelGroupIndex
{
    string GroupName { get; }

    Dictionary<Guid, List<Guid>> GroupChannels { get; }
}
