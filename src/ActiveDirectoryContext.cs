using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;

/// <summary>
/// The directory that users of the ActiveDirectory types sign in against (LegacyAuthService):
/// the sign-in goes through ActiveDirectoryAuthorizer, which keeps recent results until the
/// configuration changes.
/// </summary>
internal class ActiveDirectoryContext
{
	public User GetAuthorizedUser(AuthInfo authInfo, IList<User> usersList, long configTimeStampTicks)
	{
		return ActiveDirectoryAuthorizer.GetAuthorizedUser(authInfo, usersList, configTimeStampTicks);
	}
}
