/// <summary>
/// Read-only server name, port, display name and login details.
/// </summary>
public interface IServerInfo
{
    int ServerPort { get; }

    string GetDisplayName();
    string ServerName { get; }
    string Login { get; }
    string Password { get; }
    string Domain { get; }
}
