/*
 * Contract mapping a Guid to a name and testing whether a given id is known.
 */
using System;

public interface INameResolver
{
    string GetNameById(Guid channelId);

    bool ContainsId(Guid serverId);
}
