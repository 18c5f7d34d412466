/*
 * Display name plus a map from Guid keys to lists of member Guids.
 */
using System;
using System.Collections.Generic;

public interface IGroupMembership
{
    string DisplayName { get; }
    Dictionary<Guid, List<Guid>> GroupMembers { get; }
}
