/*
 * Caches successful user authorizations by user name, so repeated requests can skip the full user
 * lookup. GetAuthorizedUser first compares the caller's config timestamp with the last one seen
 * and empties the cache if they differ. It then tries the cache, and only on a miss asks
 * AuthorizedUserFinder, storing a non-null result. The dictionary and timestamp are static, so
 * every caller shares them.
 */
using Gardalor;
using Gardalor.Config;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

static class AuthCache
{
    private static readonly int _cacheTimeoutInLeastMilliseconds;

    static AuthCache()
    {
        var timeInterval = TimeSpan.FromMinutes(10);
        // Ten minutes gives 600000 ms, which fits easily in an int.
        _cacheTimeoutInLeastMilliseconds = (int)timeInterval.TotalMilliseconds;
    }

    private static readonly ConcurrentDictionary<string, CacheEntry> _authorizationCache = new ConcurrentDictionary<string, CacheEntry>();
    private static long _lastUsedConfigChangeTimestamp = DateTime.MinValue.Ticks;

    public static User GetAuthorizedUser(AuthInfo authInfo, IList<User> usersList, long actualConfigChangedTimestamp)
    {
        CheckConfigChangedTimestamp(actualConfigChangedTimestamp);
        User authorizedUser;
        if (TryGetUserFromCache(authInfo, out authorizedUser))
            return authorizedUser;
        authorizedUser = AuthorizedUserFinder.GetAuthorizedUser(authInfo, usersList);
        if (authorizedUser != null)
            SaveSuccessfulAuthenticationInCache(authInfo, authorizedUser);
        return authorizedUser;
    }

    private static void CheckConfigChangedTimestamp(long actualConfigChangedTimestamp)
    {
        // Exchange stores the new timestamp and returns the old one atomically, so only the caller
        // that first supplies a different value sees the change and clears the cache.
        var timestampWasChanged = System.Threading.Interlocked.Exchange(ref _lastUsedConfigChangeTimestamp, actualConfigChangedTimestamp) !=
                                  actualConfigChangedTimestamp;
        if (timestampWasChanged)
            _authorizationCache.Clear();
    }

    private static bool TryGetUserFromCache(AuthInfo authInfo, out User user)
    {
        user = null;
        CacheEntry cacheItem;
        if (!_authorizationCache.TryGetValue(authInfo.UserName, out cacheItem))
            return false;
        // An entry is rejected when it is older than the timeout, when the AuthInfo differs, or
        // when the actual passwords differ. A rejected entry is not removed; it is overwritten on
        // the next successful login.
        if (TimeUtils.IsTimeOver(DateTime.UtcNow, cacheItem.CachedAt, _cacheTimeoutInLeastMilliseconds, true))
            return false;
        var cachedUserAuthInfo = cacheItem.CachedAuthInfo;
        if (!authInfo.Equals(cachedUserAuthInfo))
            return false;
        if (AuthInfoExtensions.GetActualPassword(authInfo) != AuthInfoExtensions.GetActualPassword(cachedUserAuthInfo))
            return false;

        user = cacheItem.User;
        return true;
    }

    private static void SaveSuccessfulAuthenticationInCache(AuthInfo authInfo, User user)
    {
        var item = new CacheEntry
        {
            CachedAuthInfo = authInfo,
            User = user,
            CachedAt = DateTime.UtcNow
        };
        // The indexer replaces any earlier entry for the same user name.
        _authorizationCache[authInfo.UserName] = item;
    }

    private class CacheEntry
    {
        public AuthInfo CachedAuthInfo { get; set; }
        public User User { get; set; }
        public DateTime CachedAt { get; set; }
    }
}
