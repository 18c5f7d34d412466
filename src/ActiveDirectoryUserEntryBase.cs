/*
 * Opens an LDAP directory entry for the user's domain, using the user's name and domain password,
 * and binds to it during construction, so wrong credentials or an unreachable domain make the
 * constructor throw. Bind failures are logged through ActiveDirectoryErrorHandler and rethrown as
 * typed Active Directory exceptions. Subclasses supply the group lookup, and GetDirectoryEntry
 * exposes the bound entry.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Провайдер AD
/// </summary>
public abstract class ActiveDirectoryUserEntryBase : IUserDirectory
{
    /// <summary>
    /// Информация о пользователе
    /// </summary>
    protected readonly Gardalor.ActiveDirectory.ActiveDirectoryUser ActiveDirectoryUser;
    
    private readonly System.DirectoryServices.DirectoryEntry _directoryEntry;

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="activeDirectoryUser">Информация о пользователе</param>
    protected ActiveDirectoryUserEntryBase(Gardalor.ActiveDirectory.ActiveDirectoryUser activeDirectoryUser)
    {
        ActiveDirectoryUser = activeDirectoryUser;
        var path = $"LDAP://{(activeDirectoryUser.Domain.ToLowerInvariant())}";
        _directoryEntry = new System.DirectoryServices.DirectoryEntry(
            path,
            ActiveDirectoryUser.Name,
            activeDirectoryUser.DomainPassword);
        // Runs last so the bind sees the fully built entry.
        InitializeProvider();
    }

    private void InitializeProvider()
    {
        try
        {
            // Reading NativeObject makes DirectoryEntry bind to the server now rather than on
            // first use; GC.KeepAlive marks the otherwise unused value as used.
            var notusenative = _directoryEntry.NativeObject;
            GC.KeepAlive(notusenative);
        }
        catch (COMException exception)
        {
            // Each COM failure is logged with its mapped message before being turned into one of
            // three exception types chosen by its HResult.
            ActiveDirectoryErrorHandler.LogComError(exception);

            switch (exception.ErrorCode)
            {
                case ActiveDirectoryErrorHandler.WrongCredentialsHResult:
                    throw new Gardalor.ActiveDirectory.Exceptions.WrongCredentialsActiveDirectoryException(
                        "See the inner exception for details.", exception);
                case ActiveDirectoryErrorHandler.ServerUnavailableHResult:
                    throw new Gardalor.ActiveDirectory.Exceptions.DomainUnavailableActiveDirectoryException(
                        "See the inner exception for details.", exception);
                default:
                    throw new Gardalor.ActiveDirectory.Exceptions.UnknownErrorActiveDirectoryException(
                        "See the inner exception for details.", exception);
            }
        }
        catch (Exception exception)
        {
            // An exception thrown inside the COMException handler is not caught by this sibling
            // handler, so only non-COM bind failures arrive here.
            ActiveDirectoryErrorHandler.LogUnknownError(exception);
            throw new Gardalor.ActiveDirectory.Exceptions.UnknownErrorActiveDirectoryException("See the inner exception for details.", exception);
        }
    }

    /// <summary>
    /// Возвращает информацию о группах текущего пользователя 
    /// </summary>
    /// <returns>Информация о группах текущего пользователя</returns>
    public abstract System.Collections.Generic.IEnumerable<string> GetCurrentUserGroups();

    /// <summary>
    /// Возвращает информацию о пользователе
    /// </summary>
    /// <returns>Информация о пользователе</returns>
    public System.DirectoryServices.DirectoryEntry GetDirectoryEntry()
    {
        // Every call returns the same bound instance, so all callers share one entry.
        return _directoryEntry;
    }
}
