/*
 * Declares the Active Directory entry, the current AD user, and picking a User from configured
 * users by Active Directory group.
 */
using System.Collections.Generic;
using System.DirectoryServices;

using Gardalor.ActiveDirectory;
using Gardalor.Config;

public interface ActiveDirectoryService
{
	DirectoryEntry ActiveDirectoryEntry { get; }
	ActiveDirectoryUser CurrentAdUser { get; }
	User AuthWithActiveDirectoryGroup( IList<User> configUsersList );
}
