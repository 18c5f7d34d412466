/*
 * Looks up a name by channel Guid and checks whether that id exists.
 */
using System;

public interface INameLookup
{
    string GetNameById(Guid channelId);

    bool ExistsById(Guid channelId);
}
