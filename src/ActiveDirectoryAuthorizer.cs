/*
 * Returns the user that matches an AuthInfo by querying Active Directory, with a cache of recent
 * successes and failures and a connection limiter in front of it. Each call first clears the cache
 * if the config timestamp has changed. It then checks the cache and acquires a limiter slot. After
 * that it checks the cache again and only then queries AuthorizedUserFinder, recording the result.
 * Any Active Directory failure gives null and is recorded by its kind.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Gardalor;
using Gardalor.ActiveDirectory;
using Gardalor.ActiveDirectory.Exceptions;
using Gardalor.Config;

internal static class ActiveDirectoryAuthorizer
{
	static ActiveDirectoryAuthorizer()
	{
		_successfulAuthenticationsCacheProvider = new AuthenticationCache();
		_verifierOfAuthenticationPossibility = new AdConnectionLimiter();
		_lastTimeChangedConfigData = DateTime.MinValue.Ticks;
	}

	public static User GetAuthorizedUser(AuthInfo authInfo, IList<User> usersList, long actualConfigChangedTimestamp)
	{
		// Exchange stores the new timestamp and returns the old one in a single atomic step, so
		// any change clears results made under the old config. The first call also clears, unless
		// its timestamp equals DateTime.MinValue.Ticks.
		if (Interlocked.Exchange(ref _lastTimeChangedConfigData, actualConfigChangedTimestamp) != actualConfigChangedTimestamp)
		{
			_successfulAuthenticationsCacheProvider.ClearAll();
		}

		User cachedAdUser;
		if (TryFindCachedAdUser(authInfo, out cachedAdUser))
		{
			return cachedAdUser;
		}

		// When the limiter refuses, the call returns null without querying Active Directory or
		// touching the cache.
		if (!_verifierOfAuthenticationPossibility.TryAcquireConnection(authInfo))
		{
			return null;
		}

		try
		{
			// Another caller may have stored a result between the first check and acquiring the
			// slot, so this avoids a repeated query.
			if (TryFindCachedAdUser(authInfo, out cachedAdUser))
			{
				return cachedAdUser;
			}

			var authenticatedUser = AuthorizedUserFinder.GetAuthorizedUser(authInfo, usersList);

			_successfulAuthenticationsCacheProvider.SaveSuccessfulAuthentication(authInfo, authenticatedUser);

			return authenticatedUser;
		}
		catch (Gardalor.ActiveDirectory.Exceptions.ActiveDirectoryException ex)
		{
			// Wrong credentials are recorded apart from other failures, so the cache can report
			// them separately.
			if (ex is WrongCredentialsActiveDirectoryException)
			{
                _successfulAuthenticationsCacheProvider.SaveFailedAuthenticationWithWrongCredentials(authInfo);
			}
			else
			{
                _successfulAuthenticationsCacheProvider.SaveFailedAuthentication(authInfo);
			}

			return null;
		}
		finally
		{
			// The slot is released on every path after it was acquired, including the early return
			// and exceptions that are not ActiveDirectoryException.
			_verifierOfAuthenticationPossibility.ReleaseConnection(authInfo);
		}
	}

	/// <summary>
	/// Returns true with the user on a cached success, and true with null after a recent failure of
	/// either kind, so the caller returns null at once. It returns false only when nothing is
	/// cached.
	/// </summary>
	private static bool TryFindCachedAdUser(AuthInfo authInfo, out User authenticatedAdUserOrNull)
	{
		User successfulAuthUser;
		if (_successfulAuthenticationsCacheProvider.TryGetUserFromSuccessfulAuthenticationsCache(authInfo, out successfulAuthUser))
		{
			authenticatedAdUserOrNull = successfulAuthUser;
			return true;
		}

		authenticatedAdUserOrNull = null;

		if (_successfulAuthenticationsCacheProvider.IsRecentlyFailedWithWrongCredentials(authInfo))
		{
			return true;
		}

		return _successfulAuthenticationsCacheProvider.IsRecentlyFailedAuthentication(authInfo);
	}

	private static readonly AuthenticationCache _successfulAuthenticationsCacheProvider;

	private static readonly AdConnectionLimiter _verifierOfAuthenticationPossibility;

	private static long _lastTimeChangedConfigData;
}
