/// <summary>
/// Checks for and saves credentials, and exposes a stored user name and password.
/// </summary>
public interface ICredentialStore
{
    bool Contains(ClientCredentials credentials);
    void Save(ClientCredentials credentials);
    string UserName { get; }
    string Password { get; }
}
