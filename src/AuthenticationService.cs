/*
 * Holds the session state for the current connection: the User, its ConnectionSettings and the
 * authentication mode. SetCredentials checks the user against the configuration through
 * IAuthorizator, while the other setters store what they are given. Exceptions in the setters are
 * logged rather than thrown.
 */
using System;
using Gardalor;
using Gardalor.Config;

public class AuthenticationService : IService, IAuthenticationSession, ICurrentUserService
{
    private readonly IAuthorizator _authorizator;
    private ConnectionSettings _credentials;
    private AuthenticationMode _authenticationMode;

    public AuthenticationService(IAuthorizator authorizator)
    {
        _authorizator = authorizator;
    }

    public ConnectionSettings GetCredentials()
    {
        return _credentials;
    }

    public User CurrentUser { get; private set; }

    public AuthenticationMode GetAuthenticationMode()
    {
        return _authenticationMode;
    }

    /// <summary>
    /// Only a user found by FindUserInConfig updates the session; otherwise the error is logged and
    /// the previous user and credentials stay in place.
    /// </summary>
    public void SetCredentials(ConnectionSettings settings)
    {
        try
        {
            var user = _authorizator.FindUserInConfig(settings.AuthInfo);
            if (user != null)
            {
                CurrentUser = user;
                _credentials = settings.Clone();
            }
            else
            {
                LogHost.LogError(string.Format("Incorrect authentication.ServerURL =. {0}, Username = {1}", settings.ServerUrl, settings.AuthInfo));
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "");
        }
    }

    public void SetCurrentCredentialsAndUser(ConnectionSettings credentials, User user)
    {
        try
        {
            CurrentUser = user;
            _credentials = credentials.Clone();
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "");
        }
    }

    /// <summary>
    /// Stores the given instance itself rather than settings.Clone(), and leaves CurrentUser
    /// unchanged.
    /// </summary>
    public void SetUserSession(ConnectionSettings settings)
    {
        try
        {
            _credentials = settings;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "");
        }
    }

    public void SetAuthenticationMode(AuthenticationMode mode)
    {
        _authenticationMode = mode;
    }

    /// <summary>
    /// Returns to ConnectionSettings.Default with no user, while the authentication mode keeps its
    /// value.
    /// </summary>
    public void ResetSession()
    {
        try
        {
            CurrentUser = null;
            _credentials = ConnectionSettings.Default;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "");
        }
    }
}
