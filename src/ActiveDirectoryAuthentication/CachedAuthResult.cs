/*
 * Read-only record pairing the AuthInfo used to authenticate with the resolved configuration user,
 * stamped with its creation time.
 */
using Gardalor;
using System;
using Config = Gardalor.Config;

namespace ActiveDirectoryAuthentication
{
  /// <summary>
  /// UserPair of AD user and UserInSystem of our software.
  /// </summary>
  internal class CachedAuthResult : AuthResultBase
  {
    private readonly AuthInfo authInfo;
    private readonly Config.User user;
    /// <summary>
    /// Set in UTC when the object is constructed; GetCachedAt returns this value.
    /// </summary>
    private readonly DateTime timestamp = DateTime.UtcNow;

    public CachedAuthResult(AuthInfo authInfo, Config.User user)
    {
      this.authInfo = authInfo;
      this.user = user;
    }

    public DateTime GetCachedAt()
    {
      return timestamp;
    }

    public AuthInfo GetAuthInfo()
    {
      return authInfo;
    }

    public Config.User GetUser()
    {
      return user;
    }
  }
}
