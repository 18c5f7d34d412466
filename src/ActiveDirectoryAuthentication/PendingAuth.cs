using System;
using System.Threading;
using Gardalor;

namespace ActiveDirectoryAuthentication
{
  /// <summary>
  /// Per-key state: a one-slot semaphore for the user and a count of callers that still hold a
  /// reference.
  /// </summary>
  internal class PendingAuth
  {
    /// <summary>
    /// <see cref="AddReference"/>, <see cref="Finish"/>
    /// </summary>
    private volatile int usageCounter;
    private readonly AuthInfo authInfo;
    private DateTime authStartedDateTime;
    private readonly Semaphore userAuthTry = new Semaphore(1, 1);
    private bool isAuthenticating;

    public PendingAuth(AuthInfo authInfo)
    {
      this.authInfo = authInfo;
    }

    public AuthInfo GetAuthInfo()
    {
      return authInfo;
    }

    public DateTime GetStartedAt()
    {
      return authStartedDateTime;
    }

    public bool IsInProgress()
    {
      return isAuthenticating;
    }

    public void AddReference()
    {
      // Only called under the limiter's lock; ++ on a volatile field is not atomic by itself.
      usageCounter++;
    }

    public bool TryEnterWaitOnSingleUserLimit(int waitMs)
    {
      return userAuthTry.WaitOne(waitMs);
    }

    public void MarkStarted()
    {
      authStartedDateTime = DateTime.UtcNow;
      isAuthenticating = true;
    }

    public void Finish()
    {
      isAuthenticating = false;

      userAuthTry.Release();
      // Also releases the user slot, so it must be called exactly once for each successful wait.
      usageCounter--;
    }

    public bool IsUnused()
    {
      return usageCounter == 0;
    }
  }
}
