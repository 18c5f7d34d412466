/*
 * Titled map from each group id to the ids of its members.
 */
using System;
using System.Collections.Generic;

public interface IGroupHierarchy
{
    string Title { get; }

    Dictionary<Guid, List<Guid>> GroupMembers { get; }
}
