/*
 * Identity contract with a caption and a map from each Guid key to a list of Guids.
 */
using System;
using System.Collections.Generic;

public interface IGroupedIdentity
{
    string Caption { get; }

    Dictionary<Guid, List<Guid>> GroupMembership { get; }
}
