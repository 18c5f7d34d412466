/*
 * Caches the user found for a set of credentials, so repeated requests skip AuthorizedUserFinder
 * until a configurable delay in seconds has passed. The cache is a static dictionary keyed by user
 * name and shared by every instance, while each instance keeps its own delay. Creating an instance
 * with a different digest of the configured users clears the whole cache, dropping entries made
 * under the older user list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

using Gardalor;
using Gardalor.Config;
 
internal class AuthorizationCache
{
    private class CachedAuthorization
    {
        private AuthInfo _authInfo;
        private DateTime _failureAuthenticationTimeUtc;
        
        public AuthInfo AuthInfo
        {
            get { return _authInfo; }
            set { _authInfo = value; }
        }

        public User User { get; set; }

        public DateTime CachedAt
        {
            get { return _failureAuthenticationTimeUtc; }
            set { _failureAuthenticationTimeUtc = value; }
        }
    }
    
    public AuthorizationCache(int secondsToDelay, long registeredUsersInConfigDigest)
    {
        _secondsToDelay = secondsToDelay;

        PurgeIfNecessary(registeredUsersInConfigDigest);
    }

    private static void PurgeIfNecessary(long r)
    {
        // Exchange stores the new digest and returns the previous one in one atomic step; the
        // cache is cleared only when they differ, so repeated construction with an unchanged
        // digest keeps its entries.
        if (Interlocked.Exchange(ref _registeredUsersInConfigDigest, r) == r)
        {
            return;
        }

        _failureAuthenticationCache.Clear();
    }

    public User GetAuthorizedUser(AuthInfo authInfo, IList<User> usersList)
    {
        if (TryGetUserFromCache(authInfo,out var userWithRights))
        {
            return userWithRights;
        }

        userWithRights = AuthorizedUserFinder.GetAuthorizedUser(authInfo, usersList);
        // Only found users are cached; a null result goes back to AuthorizedUserFinder on every
        // call.
        if (userWithRights != null)
        {
            SaveSuccessfulAuthenticationInCache(authInfo, userWithRights);
        }

        return userWithRights;
    }

    private static void SaveSuccessfulAuthenticationInCache(AuthInfo authInfo, User user)
    {
        var cachedAuthenticationInfo = new CachedAuthorization {AuthInfo = authInfo, User = user, CachedAt = DateTime.UtcNow};
        _failureAuthenticationCache[authInfo.UserName] = cachedAuthenticationInfo; 
    }

    private bool TryGetUserFromCache(AuthInfo authInfo, out User user)
    {
        user = null;
        
        // Entries are keyed by user name alone; a null UserName makes the dictionary lookup throw
        // ArgumentNullException.
        if (!_failureAuthenticationCache.TryGetValue(authInfo.UserName, out var failureAuthenticationInfo))
        {
            return false;
        }

        // The delay is passed in milliseconds: with _secondsToDelay = 30 the threshold is 30000.0,
        // and an entry older than that is a miss.
        if (TimeUtils.IsTimeOver(DateTime.UtcNow, failureAuthenticationInfo.CachedAt, _secondsToDelay * 1000.0, true))
        {
            return false;
        }

        var failureAuthenticationInfoAuthInfo = failureAuthenticationInfo.AuthInfo;
        if (!authInfo.Equals(failureAuthenticationInfoAuthInfo))
        {
            return false;
        }

        // Besides AuthInfo equality the effective passwords must match, so a changed password
        // under the same user name misses the cache.
        if (PasswordExtensions.GetEffectivePassword(authInfo) != PasswordExtensions.GetEffectivePassword(failureAuthenticationInfoAuthInfo))
        {
            return false;
        }

        user = failureAuthenticationInfo.User;
        return true;
    }

    private static readonly ConcurrentDictionary<string, CachedAuthorization> _failureAuthenticationCache;

    private static long _registeredUsersInConfigDigest;
    private readonly double _secondsToDelay;

    static AuthorizationCache()
    {
        _failureAuthenticationCache = new ConcurrentDictionary<string, CachedAuthorization>();

        // The digest starts at DateTime.MinValue.Ticks, so the first instance given any other
        // digest clears the still empty cache.
        _registeredUsersInConfigDigest = DateTime.MinValue.Ticks;
    }
}
