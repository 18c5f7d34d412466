/*
 * Maps an Active Directory login to a configured user entry. GetAuthorizedUser turns the stored
 * password into its usable form with GetEffectivePassword and connects to the directory with those
 * credentials. It then looks for an ActiveDirectoryUser entry whose name matches the login. If
 * there is none, AuthWithActiveDirectoryGroup matches the user's directory groups against
 * ActiveDirectoryGroup entries in the same domain. Either path builds a new user that copies Group
 * and Id from the matched entry, and null means the login is not authorized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.ActiveDirectory;
using Gardalor.Config;

internal static class AuthorizedUserFinder {
    public static User GetAuthorizedUser(AuthInfo authInfo, IList<User> usersList) {
        var encodedPassword = authInfo.GetEffectivePassword();
        var checkLoginUser = new ActiveDirectoryUser(authInfo.UserName, encodedPassword);
        IUserDirectory activeDirectoryService;
        try {
            // Connecting doubles as the credential check: an ActiveDirectoryException turns into a
            // null result, while any other exception type propagates to the caller.
            activeDirectoryService = ServiceLocator.UserDirectories.Connect(checkLoginUser);
        }
        catch (Gardalor.ActiveDirectory.Exceptions.ActiveDirectoryException) {
            return null;
        }
        // если есть пользователь указывающий на логин. если нет то будет авторизация через группы
        var user = usersList.OfType<ActiveDirectoryUser>()
                            .FirstOrDefault(_ => string.Equals(_.FullUserName, authInfo.UserName, StringComparison.InvariantCultureIgnoreCase));
        // The result is a new object holding the login and the usable password; only Group and Id
        // come from the configured entry.
        if (user != null)
            return new ActiveDirectoryUser(authInfo.UserName, encodedPassword) { Group = user.Group, Id = user.Id };
        // если есть группы Ad то можно авторизоваться по группам
        return AuthWithActiveDirectoryGroup(authInfo, usersList, activeDirectoryService, checkLoginUser);
    }

    public static User AuthWithActiveDirectoryGroup(AuthInfo authInfo, IList<User> usersList, IUserDirectory activeDirectoryService, ActiveDirectoryUser tmpCheckLoginUser) {
        // Materialized once, so the Any inside the filter below does not query the directory again
        // for each configured group.
        var userActiveDirectoryGroups = activeDirectoryService.GetCurrentUserGroups().ToList();
        // находим группу в конфигурации, которая соответствует AD группам, в которых числится текущий пользователь
        var user =
            usersList
                .OfType<ActiveDirectoryGroup>()
                .Where(_ => string.Equals(tmpCheckLoginUser.Domain, _.Domain, StringComparison.InvariantCultureIgnoreCase))
                .Where(_ => userActiveDirectoryGroups.Any(a => a == _.GroupName))
                .Select(user_ => new {
                    adGroup = user_,
                    fullUserName = $"{authInfo.UserName}@{user_.Domain}"
                })
                .Select(_ => new ActiveDirectoryUser(_.fullUserName, authInfo.GetEffectivePassword()) { Group = _.adGroup.Group, Id = _.adGroup.Id })
                .FirstOrDefault();
        // Domain matching ignores case, but group names are compared with ==, which is ordinal and
        // case-sensitive. The first match in list order wins, and the result is null when none
        // match. For example, login "user1" and a group entry in domain "corp" give the name
        // "user1@corp".
        return user;
    }
}

internal static class PasswordExtensions {
    /// <summary>
    /// Other user types get the password back unchanged.
    /// </summary>
    public static string GetEffectivePassword(this AuthInfo authInfo) {
        string password = authInfo.Password;
        if (authInfo.UserType == UserType.ActiveDirectoryWithEncodedPassword) {
            password = Base64Helper.DecodePassword(password);
        }
        else if (authInfo.UserType == UserType.ActiveDirectoryWithEncryptedPassword) {
            password = ActiveDirectoryUser.GetDecryptedPassword(password);
        }
        return password;
    }
}
