/*
 * Server name plus a map from each group Guid to the list of channel Guids under it.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IServerChannelMap
{
    string ServerName { get; }

    Dictionary<Guid, List<Guid>> ChannelsByGroup { get; }
}
#pragma warning restore 1591
