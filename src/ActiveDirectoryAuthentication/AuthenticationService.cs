/*
 * Authenticates a user against Active Directory through a shared result cache and the connection
 * limiter. A call first clears the cache when the domain-group modification stamp has changed, and
 * answers from the cache if it can. Otherwise it takes a limiter slot, checks the cache again,
 * resolves the user, and records success or failure before releasing the slot.
 */
using System;
using System.Threading;
using Gardalor;
using Config = Gardalor.Config;
using Exceptions = Gardalor.ActiveDirectory.Exceptions;

namespace ActiveDirectoryAuthentication
{
  internal static class AuthenticationService
  {
    private static readonly AuthAuditor cacheContainer = new AuthAuditor();
    private static readonly AdConnectionLimiter authThrottler = new AdConnectionLimiter();
    private static long lastDomainGroupCacheUpdate = DateTime.MinValue.Ticks;

    public static Config.User Authenticate(AuthInfo authInfo, System.Collections.Generic.IList<Config.User> configUsers,
      long lastDomainGroupModification)
    {
      // update cache, if necessary
      if (Interlocked.Exchange(ref lastDomainGroupCacheUpdate, lastDomainGroupModification) !=
          lastDomainGroupModification)
      {
        cacheContainer.ClearAll();
      }

      // use cache, if possible
      if (TryGetUserFromCache(authInfo, out var user))
      {
        return user;
      }

      // throttle, if necessary
      if (!authThrottler.Acquire(authInfo))
      {
        return null;
      }

      try
      {
        // use cache, if possible (could be created in another thread, while we were waiting)
        if (TryGetUserFromCache(authInfo, out user))
        {
          return user;
        }

        var userInSystem = UserResolver.ResolveUser(authInfo, configUsers);

        // save to cache after all conditions are checked sucessfuly
        cacheContainer.SaveSuccessfulAuthentication(authInfo, userInSystem);

        return userInSystem;
      }
      catch (Exceptions.ActiveDirectoryException error)
      {
        if (error is Exceptions.WrongCredentialsActiveDirectoryException)
        {
          cacheContainer.SaveFailedAuthenticationWithWrongCredentials(authInfo);
        }
        else
        {
          cacheContainer.SaveFailedAuthentication(authInfo);
        }

        return null;
      }
      finally
      {
        // Runs on every path after a successful Acquire, including exceptions other than
        // ActiveDirectoryException, which propagate.
        authThrottler.Release(authInfo);
      }
    }

    private static bool TryGetUserFromCache(AuthInfo authInfo, out Config.User user)
    {
      // use cache, if possible
      if (cacheContainer.TryGetUserFromSuccessfulAuthenticationsCache(authInfo, out var cachedUser))
      {
        user = cachedUser;
        return true;
      }

      user = null;
      // A recent failure returns true with a null user, so Authenticate returns null without
      // contacting Active Directory.
      if (cacheContainer.IsRecentlyFailedWithWrongCredentials(authInfo))
      {
        return true;
      }

      return cacheContainer.IsRecentlyFailedAuthentication(authInfo);
    }
  }
}
