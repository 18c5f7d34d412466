using Gardalor;
using Gardalor.ActiveDirectory;
using Gardalor.ActiveDirectory.Exceptions;
using Gardalor.Config;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Базовый класс аутентификации пользователей через Active Directory.
/// </summary>
public abstract class ActiveDirectoryAuthenticatorBase : IActiveDirectoryAuthenticator
{
    /// <summary>
    /// Точка входа в каталог.
    /// </summary>
    private readonly DirectoryEntry _directoryEntry;

    /// <summary>
    /// Информация о пользователе.
    /// </summary>
    private readonly ActiveDirectoryUser _user;

    /// <summary>
    /// Проверяет вхождение пользователя каталога в группы Windows.
    /// </summary>
    /// <param name="configUsersList">Пользователи, зарегистрированные на сервере.</param>
    /// <returns>Пользователь, прошедший авторизацию через каталог.</returns>
    public abstract User AuthWithActiveDirectoryGroup(IList<User> configUsersList);

    /// <summary>
    /// Called from the base constructor, so field initializers of a derived class have run but its
    /// constructor body has not.
    /// </summary>
    protected abstract bool TryGetCachedEntry(out DirectoryEntry myLocalDirectoryEntry);

    /// <summary>
    /// Конструктор. Подключается к каталогу и запрашивает SID пользователя.
    /// </summary>
    protected ActiveDirectoryAuthenticatorBase(AuthInfo info)
    {
        var hashedUserPassword = ActiveDirectoryUserNameBuilder.GetPassword(info);

        // A provisional user is needed first because CreateDirectoryEntry and FindUserSid read
        // ActiveDirectoryCredentials.
        _user = new ActiveDirectoryUser(info.UserName, hashedUserPassword);
        _directoryEntry = CreateDirectoryEntry();

        var sid = FindUserSid(RootEntry, ActiveDirectoryCredentials);

        // Replaces the provisional user with the full name and the SID. The SID is null when no
        // matching user was found.
        _user =
            new ActiveDirectoryUser(ActiveDirectoryCredentials.FullUserName, hashedUserPassword, sid);
    }

    /// <summary>
    /// Точка входа в каталог.
    /// </summary>
    public DirectoryEntry RootEntry
    {
        get { return _directoryEntry; }
    }

    /// <summary>
    /// Пользователь каталога.
    /// </summary>
    public ActiveDirectoryUser ActiveDirectoryCredentials
    {
        get { return _user; }
    }

    /// <summary>
    /// Создает подключение к Active Directory.
    /// </summary>
    /// <returns>Точка входа в каталог.</returns>
    private DirectoryEntry CreateDirectoryEntry()
    {
        try
        {
            DirectoryEntry directoryEntry;

            // A cached entry is returned without the bind check below.
            if (TryGetCachedEntry(out directoryEntry))
            {
                return directoryEntry;
            }

            // Connects through the global catalog with the lower-cased domain and the user's own
            // credentials.
            directoryEntry = new DirectoryEntry(string.Format("GC://{0}", ActiveDirectoryCredentials.Domain.ToLowerInvariant()),
                ActiveDirectoryCredentials.FullUserName, ActiveDirectoryCredentials.DomainPassword);
            // Reading NativeObject forces the bind, so wrong credentials or an unreachable server
            // fail here instead of at the first search.
            object result = directoryEntry.NativeObject;

            return directoryEntry;
        }
        catch (COMException ex)
        {
            var code = ex.ErrorCode;

            // Known HResults become typed exceptions, and any other failure becomes
            // UnknownErrorActiveDirectoryException with the cause kept as the inner exception.
            if (code == ActiveDirectoryLogger.WrongCredentialsHResult)
            {
                throw new WrongCredentialsActiveDirectoryException("See the inner exception for details.", ex);
            }
            if (code == ActiveDirectoryLogger.ServerUnavailableHResult)
            {
                throw new DomainUnavailableActiveDirectoryException("See the inner exception for details.", ex);
            }

            throw new UnknownErrorActiveDirectoryException("See the inner exception for details.", ex);
        }
        catch (Exception ex)
        {
            throw new UnknownErrorActiveDirectoryException("See the inner exception for details.", ex);
        }
    }

    /// <summary>
    /// Запрашивает SID пользователя по его полному имени.
    /// </summary>
    /// <param name="myLocalDirectoryEntry">Точка входа в каталог.</param>
    /// <param name="ad">Доменный пользователь.</param>
    /// <returns>SID пользователя при положительном результате. null - если пользователь не найден.</returns>
    private static string FindUserSid(DirectoryEntry myLocalDirectoryEntry, ActiveDirectoryUser ad)
    {
        // Only objectSid is loaded, which is all GetSidString needs.
        var searcher = new DirectorySearcher(myLocalDirectoryEntry)
        {
            SearchScope = SearchScope.Subtree,
            PropertiesToLoad = {SearchResultExtensions.ObjectSidAttribute}
        };

        // The name is escaped so that characters in it cannot alter the filter structure.
        var filtr = string.Format("(&(objectClass=user)(objectCategory=person)(userPrincipalName={0}))",
            EscapeLdapFilterValue(ad.FullUserName));

        searcher.Filter = filtr;
        var user = searcher.FindOne();

        if (user == null)
        {
            return null;
        }

        return user.GetSidString();
    }

    /// <summary>
    /// Replaces each filter-special character with a backslash and its two-digit hex code. Null or
    /// empty input is returned unchanged.
    /// </summary>
    private static string EscapeLdapFilterValue(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }

        var builder = new StringBuilder();
        foreach (var ch in value)
        {
            switch (ch)
            {
                case '\\': builder.Append("\\5c"); break;
                case '*': builder.Append("\\2a"); break;
                case '(': builder.Append("\\28"); break;
                case ')': builder.Append("\\29"); break;
                case '\0': builder.Append("\\00"); break;
                default: builder.Append(ch); break;
            }
        }

        return builder.ToString();
    }
}
