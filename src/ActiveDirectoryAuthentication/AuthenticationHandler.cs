/*
 * Holds per-session authentication state for the host: the current AccessRequest, the matched
 * configuration user and the authentication mode. LoadUserFromConfig and AcceptUser set the
 * request and the user together, and Reset clears them. Every mutator except ChangeMode logs
 * exceptions instead of throwing them.
 */
using Gardalor;
using Gardalor.Config;

namespace ActiveDirectoryAuthentication
{
  public class AuthenticationHandler : AuthHandlerBase, IUserAuthHandler,
    GisLogging.IAuthStateListener
  {
    private readonly IAuthorizator host;
    private AccessRequest user;
    private Gardalor.Config.User userInSystem;
    private AuthenticationMode mode;

    public AuthenticationHandler(IAuthorizator host)
    {
      this.host = host;
    }

    public AccessRequest GetRequest()
    {
      return user;
    }

    public Gardalor.Config.User GetUser()
    {
      return userInSystem;
    }

    public AuthenticationMode GetMode()
    {
      return mode;
    }

    public void LoadUserFromConfig(AccessRequest receivedRequest)
    {
      try
      {
        // The lookup key is E1KZl4FX75() of the request; when no user matches, the stored request
        // and user stay unchanged and only an error is logged.
        var selectedUserInfo = host.FindUserInConfig(receivedRequest.E1KZl4FX75());
        if (selectedUserInfo != null)
        {
          userInSystem = selectedUserInfo;
          // The request is stored only when a user was found, so the request and the user stay a
          // matched pair.
          user = receivedRequest.Clone();
        }
        else
        {
          AppLogger.LogError(string.Format(
            "Incorrect authentication.ServerURL =. {0}, Username = {1}",
            receivedRequest.bY3ZGYEIfF(),
            receivedRequest.E1KZl4FX75()));
        }
      }
      catch (System.Exception ex)
      {
        AppLogger.LogException(ex, "");
      }
    }

    public void AcceptUser(AccessRequest receivedRequest, Gardalor.Config.User authenticatedUser)
    {
      try
      {
        userInSystem = authenticatedUser;
        user = receivedRequest.Clone();
      }
      catch (System.Exception ex)
      {
        AppLogger.LogException(ex, "");
      }
    }

    public void ReplaceRequest(AccessRequest receivedRequest)
    {
      try
      {
        // Stores the received object itself, unlike AcceptUser, which keeps the result of
        // Clone.
        user = receivedRequest;
      }
      catch (System.Exception ex)
      {
        AppLogger.LogException(ex, "");
      }
    }

    public void ChangeMode(AuthenticationMode mode)
    {
      // Mode is kept apart from the request and the user; Reset does not change it.
      this.mode = mode;
    }

    public void Reset()
    {
      try
      {
        userInSystem = null;
        // The request becomes the value of AccessRequest.EsKZO8xSXI(), while the user becomes
        // null.
        user = AccessRequest.EsKZO8xSXI();
      }
      catch (System.Exception ex)
      {
        AppLogger.LogException(ex, "");
      }
    }
  }
}
