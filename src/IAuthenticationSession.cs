/*
 * Current-user service that can reset its session and set the authentication mode, the
 * credentials, or credentials together with a user.
 */
using Gardalor;

public interface IAuthenticationSession : IService, ICurrentUserService
{
    void ResetSession();
    void SetAuthenticationMode(AuthenticationMode mode);
    void SetCurrentCredentialsAndUser(ConnectionSettings credentials, Gardalor.Config.User user);
    void SetCredentials(ConnectionSettings credentials);
}
