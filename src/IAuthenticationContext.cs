/// <summary>
/// Contract that authenticates on, or applies credentials to, a server connection and exposes a
/// login and a password.
/// </summary>
public interface IAuthenticationContext
{
	bool TryAuthenticate(ServerConnection connection);
	void ApplyCredentials(ServerConnection connection);
	string UserLogin { get; }
	string UserPassword { get; }
}
