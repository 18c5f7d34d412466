/*
 * Keeps the process-wide session in static fields, and SetAuthorizator must be called before
 * Login. Login asks the authorizator for a user matching the profile's credentials and, on
 * success, stores that user and a duplicate of the profile. A failed check only logs an error and
 * leaves the previous session in place, while Logout clears the user and resets the server.
 * Exceptions from either call are logged, not rethrown.
 */
using System;
using Gardalor.Config;

public class SessionManager
{
    static IAuthorizator _authorizator;

    static ServerConnection currentServer;

    static User currentUser = null;

    public static void SetAuthorizator(IAuthorizator authorizator)
    {
        _authorizator = authorizator;
    }

    public static ServerConnection CurrentServer
    {
        get
        {
            return currentServer;
        }
    }

    public static User CurrentUser  
    {
        get 
        {
            if (currentUser == null)
                return null;
            return currentUser;
        }
    }

    public static void Login(ServerConnection currentInfo)
    {
        try 
        {
            // If SetAuthorizator was never called this throws, and the catch below only logs it.
            var authenticatedUser = _authorizator.TryGetAuthenticatedUser(currentInfo.Credentials);
            
            if (authenticatedUser != null)
            {
                currentUser = authenticatedUser;
                currentServer = currentInfo.Duplicate();
            }
            else
            {
                LogHost.LogErrorMessage(
                    string.Format("Некорректная аутентификация. ServerAddr = {0}:{1}, Username = {2}",
                        currentInfo.Host, currentInfo.Port,
                        currentInfo.Credentials));
            }
            
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "");
        }    
    }
    
    public static void Logout()
    {
        try
        {
            currentUser = null;
            currentServer = ServerConnection.Default;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "");
        }
    }
}
