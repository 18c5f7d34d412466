/*
 * Remembers recent authentication outcomes per user name in three concurrent dictionaries:
 * successes with their User, general failures, and failures due to wrong credentials. Save methods
 * overwrite any entry for that name. Lookups report a hit only when the stored record is younger
 * than a randomized expiry and its AuthInfo matches the new attempt, including the user type.
 * Expiry bases are 10 minutes for successes, 1 minute for failures, and a configured number of
 * minutes for wrong-credential failures.
 */
using System;
using System.Collections.Concurrent;
using Gardalor;
using Gardalor.Config;
using Gardalor.Util;

internal class AuthenticationCache
{
    public void ClearAll()
    {
        _successfulHumanAuthCache.Clear();
        _failedAuthCache.Clear();
        _failedAuthForWrongCredentialsCache.Clear();
    }

    /// <summary>
    /// Keyed by user name only, so a later success for the same name replaces the earlier session
    /// even if its other AuthInfo details differ.
    /// </summary>
    public void SaveSuccessfulAuthentication(AuthInfo authInfo, User user)
    {
        var successfulAuthCache = new UserAuthSession(authInfo, user);
        _successfulHumanAuthCache[authInfo.UserName] = successfulAuthCache;
    }

    public void SaveFailedAuthentication(AuthInfo authInfo)
    {
        var failedAuthCache = new AuthSessionSnapshot(authInfo);
        _failedAuthCache[authInfo.UserName] = failedAuthCache;
    }

    public void SaveFailedAuthenticationWithWrongCredentials(AuthInfo authInfo)
    {
        var failedAuthCache = new AuthSessionSnapshot(authInfo);
        _failedAuthForWrongCredentialsCache[authInfo.UserName] = failedAuthCache;
    }

    /// <summary>
    /// user stays null on every miss, whether the name is unknown or the record is stale or
    /// differs; such a record is not removed from the dictionary.
    /// </summary>
    public bool TryGetUserFromSuccessfulAuthenticationsCache(AuthInfo authInfo, out User user)
    {
        user = null;

        if (!_successfulHumanAuthCache.TryGetValue(authInfo.UserName, out var cacheRecord))
        {
            return false;
        }

        if (!IsAuthTheSame(authInfo, cacheRecord, _successfulAuthCacheExpirationMilliseconds))
        {
            return false;
        }

        user = cacheRecord.User;
        return true;
    }

    /// <summary>
    /// On a hit this also writes an Active Directory log entry showing the local time of the stored
    /// failure.
    /// </summary>
    public bool IsRecentlyFailedAuthentication(AuthInfo authInfo)
    {
        if (!_failedAuthCache.TryGetValue(authInfo.UserName, out var cacheRecord))
        {
            return false;
        }

        if (!IsAuthTheSame(authInfo, cacheRecord, _failedAuthCacheExpirationMilliseconds))
        {
            return false;
        }

        ActiveDirectoryLog.LogAuthInfo("User failed auth recently", $"Auth for {authInfo.UserName} failed at {cacheRecord.GetCreatedAt().ToLocalTime()}");
        return true;
    }

    public bool IsRecentlyFailedWithWrongCredentials(AuthInfo authInfo)
    {
        if (!_failedAuthForWrongCredentialsCache.TryGetValue(authInfo.UserName, out var cacheRecord))
        {
            return false;
        }

        if (!IsAuthTheSame(authInfo, cacheRecord, _failedAuthWithWrongCredentialsCacheExpirationMillisecond))
        {
            return false;
        }

        ActiveDirectoryLog.LogAuthInfo("User failed auth recently with wrong credentials", $"Auth for {authInfo.UserName} failed at {cacheRecord.GetCreatedAt().ToLocalTime()}");
        return true;
    }

    /// <summary>
    /// The expiry is randomized on each call: for the 1-minute base (60000 ms) the bounds given to
    /// RandomHelper are 60000 and 90000, so a record near that age can count as fresh on one check
    /// and stale on the next. Age is checked before the AuthInfo comparison.
    /// </summary>
    private static bool IsAuthTheSame(AuthInfo authInfo, AuthAttemptRecord cacheRecord, int recCacheExpirationMillisecond)
    {
        int plusMinusPercientRecCacheExpirationMillisecond = (int)(recCacheExpirationMillisecond * 1.5);
        var recCacheExpirationMillisecondRnd =
            RandomHelper.GetRandomNumber(recCacheExpirationMillisecond,
                plusMinusPercientRecCacheExpirationMillisecond);

        if (DateTimeExtensions2.IsTimeOver(DateTime.UtcNow, cacheRecord.GetCreatedAt(), recCacheExpirationMillisecondRnd, true))
        {
            return false;
        }

        return IsAuthTheSame(authInfo, cacheRecord.GetAuthInfo());
    }

    /// <summary>
    /// Equals alone does not decide a match here; the user types must also be equal.
    /// </summary>
    private static bool IsAuthTheSame(AuthInfo a, AuthInfo b)
    {
        if (!a.Equals(b))
        {
            return false;
        }

        if (a.GetUserType() != b.GetUserType())
        {
            return false;
        }

        return true;
    }

    readonly ConcurrentDictionary<string, UserAuthSession> _successfulHumanAuthCache = new ConcurrentDictionary<string, UserAuthSession>();
    readonly ConcurrentDictionary<string, AuthSessionSnapshot> _failedAuthForWrongCredentialsCache = new ConcurrentDictionary<string, AuthSessionSnapshot>();

    readonly ConcurrentDictionary<string, AuthSessionSnapshot>
        _failedAuthCache = new ConcurrentDictionary<string, AuthSessionSnapshot>();

    private static readonly int _successfulAuthCacheExpirationMilliseconds = (int)TimeSpan.FromMinutes(10).TotalMilliseconds;
    private static readonly int _failedAuthCacheExpirationMilliseconds = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;

    /// <summary>
    /// Read once, when the class's static fields are initialized, so later changes to DebugParams
    /// do not change this expiry; the DebugActiveDirectoryParams default is 10 minutes.
    /// </summary>
    private static readonly int _maxMinutesForFailedAuthError = DebugParams.Instance.DebugServerParams.ActiveDirectoryParams.MinutesToStoreFailedAuthWithWrongCredentials;
    private static readonly int _failedAuthWithWrongCredentialsCacheExpirationMillisecond = (int)TimeSpan.FromMinutes(_maxMinutesForFailedAuthError).TotalMilliseconds;
}
