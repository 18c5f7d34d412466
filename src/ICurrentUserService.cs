/// <summary>
/// Service exposing the current user, the session credentials and the authentication mode.
/// </summary>
public interface ICurrentUserService : Gardalor.IService
{
	Gardalor.Config.User CurrentUser { get; }
	void SetUserSession(ConnectionSettings session);
	ConnectionSettings GetCredentials();
	Gardalor.AuthenticationMode GetAuthenticationMode();
}
