/// <summary>
/// Limits AD authentications in two stages: a per-credential AuthLock, then a shared five-slot
/// semaphore. TryAcquireConnection finds or creates the credential's lock under _syncRoot, adds a
/// reference and waits on the lock and then on the semaphore. Each true result needs a
/// ReleaseConnection with the same AuthInfo, which frees both and drops the entry once the lock is
/// free. Failed waits are logged along with the authentications currently held.
/// </summary>
class AdConnectionLimiter
{
    /// <summary>
    /// Five slots, all free at start; a sixth concurrent caller waits in WaitOne for up to 60000
    /// ms.
    /// </summary>
    private readonly System.Threading.Semaphore _connectionSemaphore = new System.Threading.Semaphore(5, 5);

    private readonly object _syncRoot = new object();

    private readonly System.Collections.Generic.Dictionary<string, AuthLock> _userLocks = new System.Collections.Generic.Dictionary<string, AuthLock>();

    public bool TryAcquireConnection(Gardalor.AuthInfo authInfo)
    {
        AuthLock userLock;
        lock (_syncRoot)
        {
            string key = GetUserKey(authInfo);
            if (!_userLocks.TryGetValue(key, out userLock))
            {
                userLock = new AuthLock(authInfo);
                _userLocks[key] = userLock;
            }
            userLock.AddReference();
        }
        // The per-credential wait runs first, so callers queued behind the same credential hold
        // none of the five shared slots while they wait.
        if (!userLock.TryWait(60000))
        {
            LogDroppedAuth("Maximum AD connection limit for single user reached.", authInfo.UserName);
            return false;
        }
        if (!_connectionSemaphore.WaitOne(60000))
        {
            userLock.Release();
            LogDroppedAuth("Maximum simultaneous AD connection limit reached.", authInfo.UserName);
            return false;
        }
        userLock.Acquire();
        return true;
    }

    public void ReleaseConnection(Gardalor.AuthInfo authInfo)
    {
        lock (_syncRoot)
        {
            string key = GetUserKey(authInfo);
            // The indexer throws KeyNotFoundException if no entry exists, so this call must follow
            // a successful TryAcquireConnection for the same user name and password.
            AuthLock userLock = _userLocks[key];
            _connectionSemaphore.Release();
            userLock.Release();
            if (userLock.IsFree())
            {
                _userLocks.Remove(key);
            }
        }
    }

    private static string GetUserKey(Gardalor.AuthInfo authInfo)
    {
        string secret = AuthInfoExtensions.GetActualPassword(authInfo);
        using (System.Security.Cryptography.SHA256 sha = System.Security.Cryptography.SHA256.Create())
        {
            // Hashing the name together with the password gives the same user a separate lock for
            // each password. BitConverter.ToString renders the 32-byte digest as 95 characters:
            // hex pairs joined by hyphens.
            byte[] hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(authInfo.UserName + secret));
            return System.BitConverter.ToString(hash);
        }
    }

    private void LogDroppedAuth(string message, string userName)
    {
        string pendingAuths;
        lock (_syncRoot)
        {
            // Lists only entries whose IsHeld is true, each as a user name and a local start time.
            // It reads under _syncRoot because other threads may add or remove entries.
            System.Collections.Generic.IEnumerable<string> pending = System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(_userLocks.Values, (AuthLock pendingAuth) => pendingAuth.IsHeld), (AuthLock pendingAuth) => string.Format("{0} started at {1}", pendingAuth.CurrentAuthInfo.UserName, pendingAuth.AcquiredAt.ToLocalTime()));
            pendingAuths = string.Join(", ", pending);
        }
        ActiveDirectoryLog.LogAuthInfo(message, "Already making maximum number requests to AD. Auth for user " + userName + " dropped. Pending auths: " + pendingAuths);
    }
}
