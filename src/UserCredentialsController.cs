/*
 * Static front for the current user's session. Reads of credentials, user and authentication mode,
 * and the writes that change them, go to an authentication session supplied by SetDependencies;
 * the super user comes from the general config reader. SetDependencies must run first. The read
 * properties fall back to null or the default mode when the session is absent, but the setters and
 * SuperUser need both dependencies.
 */
using Gardalor.Network;
using System;
using Gardalor.Config;

/// <summary>
///     Не используйте, пожалуйста, в новых проектах.
///     Нужен IUserauthenticationService или аналогичный сервис, а не этот класс.
/// </summary>
[Obsolete("outdated.Use iUserauthenticationService.")]
public class UserCredentialsController
{
    private static IAuthenticationSession _authenticationSession;
    private static IGeneralConfigParamsReader _generalConfigParamsReader;

    public static ConnectionSettings CurrentCredentials
    {
      get
      {
        // Read into a local typed as ICurrentUserService, so the null check and the call use the
        // same reference even if SetDependencies runs in between.
        ICurrentUserService userService = UserCredentialsController._authenticationSession;
        return userService == null ? null : userService.GetCredentials();
      }
    }

    public static User CurrentUser
    {
      get
      {
        ICurrentUserService userService = UserCredentialsController._authenticationSession;
        return userService == null ? null : userService.CurrentUser;
      }
    }

    public static User SuperUser
    {
      // Builds a new User on each read from the configured name and password hash; there is no
      // null fallback here.
      get
      {
        return new User() {
          Name = UserCredentialsController._generalConfigParamsReader.SuperUser,
          PassHash = UserCredentialsController._generalConfigParamsReader.SuperPass
        };
      }
    }

    public static Gardalor.AuthenticationMode AuthenticationMode
    {
      get
      {
        ICurrentUserService userService = UserCredentialsController._authenticationSession;
        return userService == null ? Gardalor.AuthenticationMode.Default : userService.GetAuthenticationMode();
      }
    }

    public static void SetDependencies(
      IAuthenticationSession userAuthenticationController,
      IGeneralConfigParamsReader generalConfigParamsReader)
    {
      UserCredentialsController._authenticationSession = userAuthenticationController;
      UserCredentialsController._generalConfigParamsReader = generalConfigParamsReader;
    }

    public static void SetCredentials(ConnectionSettings credentials)
    {
      // SetCredentials goes to the session's SetUserSession, and ApplyCredentials goes to its
      // SetCredentials. The names cross, so check which one a caller needs.
      UserCredentialsController._authenticationSession.SetUserSession(credentials);
    }

    public static void ApplyCredentials(ConnectionSettings credentials)
    {
      UserCredentialsController._authenticationSession.SetCredentials(credentials);
    }

    public static void SetCurrentCredentialsAndUser(
      ConnectionSettings credentials,
      User user)
    {
      UserCredentialsController._authenticationSession.SetCurrentCredentialsAndUser(credentials, user);
    }

    public static void SetAuthenticationMode(Gardalor.AuthenticationMode mode)
    {
      UserCredentialsController._authenticationSession.SetAuthenticationMode(mode);
    }

    public static void ResetAuthentication()
    {
      UserCredentialsController._authenticationSession.ResetSession();
    }

    public static NetworkProtocol GetNetworkProtocol()
    {
      // Silent mode always uses HTTP. Otherwise HTTP is also chosen when no credentials are known,
      // and the credentials' own protocol is used when they are.
      if (AppEnvironment.IsSilentMode)
        return NetworkProtocol.Http;
      return UserCredentialsController.CurrentCredentials == null ? NetworkProtocol.Http : UserCredentialsController.CurrentCredentials.Protocol;
    }
}
