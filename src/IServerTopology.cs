/*
 * Server name plus channel groups: a dictionary keyed by Guid, each entry holding a list of Guids.
 */
using System;
using System.Collections.Generic;

public interface IServerTopology
{
    string ServerName { get; }
    Dictionary<Guid, List<Guid>> ChannelGroups { get; }
}
