// ReSharper disable once CheckNamespace
public interface ICredentialsHolder
{
	string UserName { get; }

	bool HasSecret { get; }

	string Password { get; }

	/// <summary>
	/// Domain and ServerAddress are settable; the other three members are read-only.
	/// </summary>
	string Domain { get; set; }

	string ServerAddress { get; set; }
}
