/*
 * Checks credentials against a local list and returns the first non-external user whose name and
 * password hash match, or null if none does. The interface method forwards to the static one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Gardalor;
using Gardalor.Config;
using Gardalor.ClientServer;

class UserAuthorizer : IUserAuthorizer
{
    User IUserAuthorizer.GetAuthorizedUser(AuthInfo authInfo, IList<User> usersList) => GetAuthorizedUser(authInfo, usersList);

    public static User GetAuthorizedUser(AuthInfo authInfo, IList<User> usersList)
    {
        var authorizedUser = usersList
            .Where(user => user.IsExternal == false)
            .FirstOrDefault(user => CheckCredentials(authInfo, user));

        return authorizedUser;
    }

    private static bool CheckCredentials(AuthInfo authInfo, User user)
    {
        // Names are compared ordinally and case-sensitively, while hash comparison ignores case.
        if (user.Name != authInfo.UserName)
        {
            return false;
        }

        if (string.Compare(user.PassHash, authInfo.Password, StringComparison.OrdinalIgnoreCase) == 0)
        {
            return true;
        }

        // A fixed constant is treated as equal to an empty value on either side. An empty stored
        // hash accepts the constant as the supplied password. An empty supplied password is
        // accepted when the stored hash is that constant.
        var userPasswordMaybeEmpty = string.IsNullOrEmpty(user.PassHash) && string.Compare(authInfo.Password, "d4703f297aedf447c7dd85db46a3d075", StringComparison.OrdinalIgnoreCase) == 0;
        var authorizingUserPasswordMaybeEmpty = string.IsNullOrEmpty(authInfo.Password) && string.Compare(user.PassHash, "d4703f297aedf447c7dd85db46a3d075", StringComparison.OrdinalIgnoreCase) == 0;

        return userPasswordMaybeEmpty || authorizingUserPasswordMaybeEmpty;
    }
}
