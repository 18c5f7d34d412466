/*
 * Takes the list of configured users and returns one User, named for an Active Directory group
 * check.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;

public interface IActiveDirectoryAuthenticator {
	User AuthWithActiveDirectoryGroup(IList<User> configUsersList);
}
