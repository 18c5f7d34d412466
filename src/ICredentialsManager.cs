/// <summary>
/// Manages user credentials: save a name and password, reset, remove by user name, and reconnect.
/// </summary>
public interface ICredentialsManager
{
    void SaveCredentials(string userName, string password);
    void ResetCredentials();
    void Reconnect();
    void RemoveCredentials(string userName);
}
