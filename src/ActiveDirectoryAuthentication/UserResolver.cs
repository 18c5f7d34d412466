/*
 * Resolves an AuthInfo to a configuration user. ResolveUser warns once per process about
 * configured Active Directory entries that lack an ObjectSid, then authenticates against the
 * directory. It matches the result to a configured user by SID and then by full name, falling back
 * to group membership. The result is the directory's user object carrying the configured Group, Id
 * and IsBlocked.
 */
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.ActiveDirectory;
using Gardalor.ActiveDirectory.Exceptions;
using Config = Gardalor.Config;

namespace ActiveDirectoryAuthentication
{
  internal static class UserResolver
  {
    /// <returns>null if user is not found in configured users or groups</returns>
    public static Config.User ResolveUser(AuthInfo authInfo, IList<Config.User> configUsers)
    {
      CheckForOldUsersWithoutObjectSid(configUsers);

      DirectoryConnection adUser;
      try
      {
        // Authenticate user:
        adUser = DirectoryConnectorFactory.z9I0cNhG2l().Authenticate(authInfo);
      }
      catch (ActiveDirectoryException error)
      {
        AppLog.R7RJ3UZYKXJ(error, "Authentication error for user " + authInfo.UserName);
        // Rethrown after logging so the caller can record the failure and tell wrong credentials
        // apart.
        throw;
      }

      // Find user in config
      if (!TryFindConfigUserBy(configUsers, adUser, out var configUser))
      {
        try
        {
          // Find user in groups from config
          configUser = adUser.AuthWithActiveDirectoryGroup(configUsers);
        }
        catch (ActiveDirectoryException error)
        {
          AppLog.R7RJ3UZYKXJ(error, "Could find user " + authInfo.UserName +
            " in configurered users list.");
          return null;
        }
      }

      // Get Active Directory user info (with all groups user belongs to), and set is as UserInSystem
      var tmpUserInSystem = adUser.QBP5HKFY2tF();
      // Directory data comes from QBP5HKFY2tF, while group, id and block state come from the
      // matched configuration entry.
      tmpUserInSystem.Group = configUser.Group;
      tmpUserInSystem.Id = configUser.Id;
      tmpUserInSystem.IsBlocked = configUser.IsBlocked;
      return tmpUserInSystem;
    }

    private static bool TryFindConfigUserBy(IList<Config.User> configUsers, DirectoryConnection inputUser,
      out Config.User find)
    {
      find = null;
      var tmp = inputUser.QBP5HKFY2tF();

      // An empty SID skips the SID match, and a miss either way falls through to a
      // case-insensitive, invariant-culture comparison of FullUserName.
      if (!string.IsNullOrEmpty(tmp.ObjectSid))
      {
        // Only ActiveDirectoryUser entries are searched here; ActiveDirectoryGroup entries are
        // left to AuthWithActiveDirectoryGroup.
        find = configUsers.OfType<ActiveDirectoryUser>().FirstOrDefault(u =>
          string.Equals(u.ObjectSid, tmp.ObjectSid, System.StringComparison.InvariantCultureIgnoreCase));
      }

      if (find == null)
      {
        find = configUsers.OfType<ActiveDirectoryUser>().FirstOrDefault(u =>
          string.Equals(u.FullUserName, tmp.FullUserName, System.StringComparison.InvariantCultureIgnoreCase));
      }

      return find != null;
    }

    private static void CheckForOldUsersWithoutObjectSid(IList<Config.User> configUsers)
    {
      if (checkedForOldUsersWithoutObjectSid)
      {
        return;
      }

      // The static flag is set before scanning, so only the first call in the process logs
      // warnings, even if later calls pass a different list.
      checkedForOldUsersWithoutObjectSid = true; //include not only successful authentications

      foreach (var user in configUsers)
      {
        string s = string.Empty;

        if (user is ActiveDirectoryUser activeDirectoryUser && string.IsNullOrEmpty(activeDirectoryUser.ObjectSid))
        {
          s = "User " + activeDirectoryUser.FullUserName +
            " is added in old version of software. Reconfigure Active Directory users. Remove them and then add again for better work.";
        }

        if (user is ActiveDirectoryGroup activeDirectoryGroup &&
            string.IsNullOrEmpty(activeDirectoryGroup.ObjectSid))
        {
          s = "User " + activeDirectoryGroup.DisplayName +
            " is added in old version of software. Reconfigure Active Directory users. Remove them and then add again for better work.";
        }

        if (!string.IsNullOrEmpty(s))
        {
          AppLog.H4fJ3XidGlg(s);
        }
      }
    }

    private static bool checkedForOldUsersWithoutObjectSid;
  }
}
