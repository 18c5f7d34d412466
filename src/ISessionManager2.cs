/*
 * Current-user service that resets, sets the authentication mode and applies credentials,
 * optionally together with a user.
 */
using Gardalor;
using Gardalor.Config;

public interface ISessionManager2 : IService, ICurrentUserService
{
    void Reset();

    void SetAuthenticationMode(AuthenticationMode mode);

    void SetCurrentCredentialsAndUser(ICredentials credentials, User user);

    void ApplyCredentials(ICredentials credentials);
}
