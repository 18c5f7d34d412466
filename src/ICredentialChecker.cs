/// <summary>
/// Checks and stores credentials and exposes a user name and a display name.
/// </summary>
public interface ICredentialChecker
{
    bool CheckCredentials(Credentials credentials);

    void StoreCredentials(Credentials credentials);

    string UserName { get; }

    string DisplayName { get; }
}
