/*
 * Named group whose members map each Guid key to a list of Guids.
 */
using System;
using System.ServiceModel;

public interface IGroupMapping
{
    string GroupName { get; }
    System.Collections.Generic.Dictionary<Guid ,System.Collections.Generic.List<Guid >> GroupMembers { get; }
}
