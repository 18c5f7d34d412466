/*
 * Authenticates a user against Active Directory and maps the result onto an entry from the
 * configured users list. GetAuthorizedUser first runs a one-time log pass over configured AD users
 * and groups that lack a SID. It then gets an ActiveDirectoryService from the client services,
 * returning null after logging if that throws. A matching config entry is sought by SID, then by
 * full user name, and only then through AD group membership. The returned object is the AD user
 * carrying Group, Id and IsBlocked from the matched entry. The once flag is static, so it is
 * shared by every call.
 */
using Gardalor;
using Gardalor.ActiveDirectory;
using Gardalor.ActiveDirectory.Exceptions;
using Gardalor.Config;

using log4net;

using System;
using System.Collections.Generic;
using System.Linq;

static class ActiveDirectoryAuthorizer
{
    public static User GetAuthorizedUser(AuthInfo authInfo, IList<User> configUsersList)
    {
        // Runs before authentication, so the first call logs the pass even if its own
        // authentication fails.
        CheckAdUsersAndGroupsSidOnce(configUsersList);   

        ActiveDirectoryService activeDirectoryService;

        try
        {
            activeDirectoryService = AppLauncher.ClientServices.Authenticate(authInfo);
        }
        catch (ActiveDirectoryException ex)
        {
            ActiveDirectoryLog.LogError(ex, String.Format("Authentication error for user {0}", authInfo.UserName));

            return null;
        }

        User foundConfigUser;
        // A direct user match takes priority; the group lookup runs only when neither SID nor name
        // matched a configured AD user.
        if (!TryFindUserInCommonConfig(configUsersList, activeDirectoryService, out foundConfigUser))
        {
            try
            {
                foundConfigUser = activeDirectoryService.AuthWithActiveDirectoryGroup(configUsersList);
            }
            catch (ActiveDirectoryException ex)
            {
                ActiveDirectoryLog.LogError(ex, String.Format("Could find user {0} in configurered users list.", authInfo.UserName));

                return null;
            }
        }

        var foundAdUser = activeDirectoryService.ActiveDirectoryUser;

        // The caller gets the AD user object, not the config entry; only these three fields come
        // from configuration.
        foundAdUser.Group = foundConfigUser.Group;
        foundAdUser.Id = foundConfigUser.Id;
        foundAdUser.IsBlocked = foundConfigUser.IsBlocked;

        return foundAdUser;
    }

    private static bool TryFindUserInCommonConfig(IList<User> configUsersList, ActiveDirectoryService activeDirectoryService, out User user)
    {
        user = null;

        var activeDirectoryUser = activeDirectoryService.ActiveDirectoryUser;

        // An entry with an empty SID skips the SID pass and is matched by full user name only.
        if (!string.IsNullOrEmpty(activeDirectoryUser.ObjectSid))
        {
            // Comparison ignores case under the invariant culture, and with duplicates the first
            // entry in list order wins.
            user = configUsersList
                .OfType<ActiveDirectoryUser>()
                .FirstOrDefault(a => string.Equals(a.ObjectSid, activeDirectoryUser.ObjectSid, StringComparison.InvariantCultureIgnoreCase));
        }

        if (user == null)
        {
            user = configUsersList
               .OfType<ActiveDirectoryUser>()
               .FirstOrDefault(a => string.Equals(a.FullUserName, activeDirectoryUser.FullUserName, StringComparison.InvariantCultureIgnoreCase));
        }

        return user != null;
    }

    private static bool _adUsersAndGroupsSidChecked; 
    private static void CheckAdUsersAndGroupsSidOnce(IList<User> configUsersList)
    {
        if (_adUsersAndGroupsSidChecked)
        {
            return;
        }

        // Set before the loop, so later calls never repeat the pass, even if the loop throws.
        _adUsersAndGroupsSidChecked = true;

        foreach (var item in configUsersList)
        {
            string message = string.Empty;

            var user = item as ActiveDirectoryUser;

            if (user != null && string.IsNullOrEmpty(user.ObjectSid))
            {
                message = string.Format("User {0} is added in old version of software. Reconfigure Active Directory users. Remove them and then add again for better work.",
                        user.FullUserName);
            }

            var group = item as ActiveDirectoryGroup;

            if (group != null && string.IsNullOrEmpty(group.ObjectSid))
            {
                message = string.Format("User {0} is added in old version of software. Reconfigure Active Directory users. Remove them and then add again for better work.",
                        group.DisplayName);
            }

            if (!string.IsNullOrEmpty(message))
            {
                ActiveDirectoryLog.LogInfo(message);
            }
        }
    }
}
