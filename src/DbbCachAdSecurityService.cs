using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Config;

/// <summary>
/// Signs a directory user in through the directory (ActiveDirectoryContext), waiting for the
/// directory at most the given time: a directory that does not answer in time gives no user.
/// </summary>
internal class DbbCachAdSecurityService : IUserAuthorizer
{
	private readonly ActiveDirectoryContext _activeDirectory;
	private readonly int _maxWaitMs;
	private readonly long _configTimeStampTicks;

	public DbbCachAdSecurityService(ActiveDirectoryContext activeDirectory, int maxWaitMs, long configTimeStampTicks)
	{
		_activeDirectory = activeDirectory;
		_maxWaitMs = maxWaitMs;
		_configTimeStampTicks = configTimeStampTicks;
	}

	public User GetAuthorizedUser(AuthInfo authInfo, IList<User> usersList)
	{
		var signIn = Task.Run(() => _activeDirectory.GetAuthorizedUser(authInfo, usersList, _configTimeStampTicks));
		return signIn.Wait(_maxWaitMs) ? signIn.Result : null;
	}
}
