/*
 * Declares an Active Directory context: the root DirectoryEntry, the current user, and a method
 * that takes a list of config users and returns one User.
 */
using System.Collections.Generic;
using System.DirectoryServices;
using ActiveDirectoryUser = Gardalor.ActiveDirectory.ActiveDirectoryUser;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
public interface IActiveDirectoryContext
{
	DirectoryEntry RootEntry { get; }

	ActiveDirectoryUser CurrentUser { get; }

	Gardalor.Config.User AuthWithActiveDirectoryGroup(IList<Gardalor.Config.User> configUsersList);
}
