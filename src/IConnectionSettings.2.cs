/// <summary>
/// Read-only connection parameters (address, port, user name, password, database name) plus a
/// display name.
/// </summary>
public interface IConnectionSettings {
	int Port { get; }
	string GetDisplayName();
	string Address { get; }
	string UserName { get; }
	string Password { get; }
	string DatabaseName { get; }
}
