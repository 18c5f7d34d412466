/*
 * Holds process-wide static session state: the current server connection, the authenticated user
 * and the authentication mode. SetDependencies must run before AuthenticateCredentials or
 * SuperUser is used, because both read the injected dependencies. Authentication and the set or
 * reset methods log their failures instead of throwing.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.Network;
using System;

internal partial class SessionContext
{
    private static IAuthorizator _authorizator;

    private static IGeneralConfigParamsReader _generalConfigParamsReader;

    private static ServerConnection _credentials;

    private static User _currentUser;

    private static AuthenticationMode _authenticationMode;

    public static ServerConnection Credentials
    {
        get { return _credentials; }
    }

    public static User CurrentUser
    {
        get { return _currentUser; }
    }

    public static User SuperUser
    {
        // Builds a new User from configuration on every read. It throws if SetDependencies has not
        // supplied a reader.
        get { return new User {Name = _generalConfigParamsReader.SuperUser, PassHash = _generalConfigParamsReader.SuperPass}; }
    }

    public static AuthenticationMode AuthenticationMode
    {
        get { return _authenticationMode; }
    }

    public static void SetDependencies(IAuthorizator authorizator, IGeneralConfigParamsReader generalConfigParamsReader)
    {
        _authorizator = authorizator;
        _generalConfigParamsReader = generalConfigParamsReader;
    }

    public static void SetCredentials(ServerConnection credentials)
    {
        // Stores the caller's instance as is, unlike the authenticate and set methods, which store
        // a duplicate.
        _credentials = credentials;
    }

    public static void AuthenticateCredentials(ServerConnection credentials)
    {
        try
        {
            // Before SetDependencies this call throws, and the exception is caught and logged
            // below.
            var user = _authorizator.FindUserInConfig(credentials.Credentials);

            if (user != null)
            {
                _currentUser = user;
                // A duplicate is stored so that later changes to the caller's object do not change
                // the session.
                _credentials = credentials.Duplicate();
                return;
            }

            // On a failed match the previous user and credentials stay in place.
            ErrorLogger.LogError(String.Format("Некорректная аутентификация. ServerUrl = {0} Username = {1}", credentials.ServerUrl,
                credentials.Credentials.UserName));
        }
        catch (Exception ex)
        {
            ErrorLogger.LogException(ex, "");
        }
    }

    public static void SetCurrentCredentialsAndUser(ServerConnection credentials, User user)
    {
        try
        {
            _currentUser = user;
            _credentials = credentials.Duplicate();
        }
        catch (Exception ex)
        {
            ErrorLogger.LogException(ex, "");
        }
    }
    
    public static void SetAuthenticationMode(AuthenticationMode mode)
    {
        _authenticationMode = mode;
    }

    public static void ResetCredentials()
    {
        try
        {
            _currentUser = null;
            // Credentials become ServerConnection.Default rather than null after a reset.
            _credentials = ServerConnection.Default;
        }
        catch (Exception ex)
        {
            ErrorLogger.LogException(ex, "");
        }
    }

    public static NetworkProtocol GetNetworkProtocol()
    {
        // Silent mode always uses Http, whatever the credentials say.
        if (AppEnvironment.IsSilentMode)
        {
            return NetworkProtocol.Http;
        }

        // With no credentials or no protocol set, the result is Http.
        return Credentials?.Protocol ?? NetworkProtocol.Http;
    }
}
