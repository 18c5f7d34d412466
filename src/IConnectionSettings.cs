/// <summary>
/// Host, enabled flag and description are read-only, while the user name and password can be
/// written.
/// </summary>
public interface IConnectionSettings
{
    string HostName { get; }

    bool IsEnabled { get; }

    string Description { get; }

    string UserName { get; set; }

    string Password { get; set; }
}
