/*
 * Throttles Active Directory authentication attempts through two gates: a per-key PendingAuth
 * entry, keyed by user name plus a mode string, and a process-wide semaphore. Acquire adds a
 * reference to the entry under lockObject and then waits on each gate outside the lock. A true
 * result must be paired with Release for the same AuthInfo, which returns the semaphore slot,
 * finishes the entry and drops it once it is unused. Each refusal is logged with the auths
 * currently in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor;

namespace ActiveDirectoryAuthentication
{
  internal class AdConnectionLimiter
  {
    /// <summary>
    /// At most five authentications hold the semaphore at once; a sixth caller waits.
    /// </summary>
    private const int MaxSimultaneousAuth = 5;
    /// <summary>
    /// Each of the two gates waits up to 60 seconds before the attempt is refused.
    /// </summary>
    private const int WaitAuthMs = 60000;

    private readonly Semaphore simultaneousAuth = new Semaphore(MaxSimultaneousAuth, MaxSimultaneousAuth);
    private readonly object lockObject = new object();

    private readonly Dictionary<string, PendingAuth> pendingAuths =
      new Dictionary<string, PendingAuth>();

    public bool Acquire(AuthInfo authInfo)
    {
      PendingAuth pendingAuth;
      // Only the dictionary update is locked, so a caller in one of the timed waits below does not
      // block other callers.
      lock (lockObject)
      {
        var key = GetPendingAuthKey(authInfo);
        // if dictionary doesn't already contain a pendingAuth for the current key, create a new pendingAuth
        if (!pendingAuths.TryGetValue(key, out pendingAuth))
        {
          pendingAuth = new PendingAuth(authInfo);
          pendingAuths[key] = pendingAuth;
        }

        pendingAuth.AddReference();
      }

      if (!pendingAuth.TryEnterWaitOnSingleUserLimit(WaitAuthMs))
      {
        ReportConnectionLimitHit("Maximum AD connection limit for single user reached.", authInfo.UserName);
        return false;
      }

      // A caller that passed the per-user gate but times out here calls Finish on its entry before
      // refusing.
      if (!simultaneousAuth.WaitOne(WaitAuthMs))
      {
        pendingAuth.Finish();
        ReportConnectionLimitHit("Maximum simultaneous AD connection limit reached.",
          authInfo.UserName);
        return false;
      }

      pendingAuth.MarkStarted();
      return true;
    }

    public void Release(AuthInfo authInfo)
    {
      lock (lockObject)
      {
        var key = GetPendingAuthKey(authInfo);
        // The indexer throws KeyNotFoundException when no entry exists, so Release depends on an
        // earlier Acquire for the same key.
        var pendingAuth = pendingAuths[key];
        simultaneousAuth.Release();
        pendingAuth.Finish();
        if (pendingAuth.IsUnused())
        {
          pendingAuths.Remove(key);
        }
      }
    }

    private static string GetPendingAuthKey(AuthInfo authInfo)
    {
      var modeName = t1BOUcmMRSAwoxRJcON.MU6mhy6biT(authInfo);
      var tmpRes = authInfo.UserName + modeName;
      return GisLogging.G31U3SJEZ35Ugwove8X4.GxLJEEUm8hZ(tmpRes);
    }

    private void ReportConnectionLimitHit(string message, string tryAuthUserName)
    {
      string pendingAuthsString;
      lock (lockObject)
      {
        //ToString current pendings auth in a single string
        pendingAuthsString = string.Join(", ",
          pendingAuths.Values
            .Where(pendingAuth => pendingAuth.IsInProgress())
            .Select(pendingAuth =>
              $"{pendingAuth.GetAuthInfo().UserName} started at {pendingAuth.GetStartedAt().ToLocalTime()}")
        );
      }

      AppLog.qpJJ3SkORSE(message,
        "Already making maximum number requests to AD. Auth for user " +
        tryAuthUserName +
        " dropped. Pending auths: " + pendingAuthsString);
    }
  }

}
