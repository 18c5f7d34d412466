/// <summary>
/// Immutable description of a server connection: a header, a URL, and enabled and anonymous-access
/// flags.
/// </summary>
public class ServerConnection2 {
	public string Header { get { return _header; } }
	public string ServerUrl { get { return _serverUrl; } }
	public bool IsEnabled { get { return _isEnabled; } }
	public bool AllowsAnonymous { get { return _allowsAnonymous; } }

	/// <summary>
	/// The URL is set to an empty string, and both flags default to true.
	/// </summary>
	public ServerConnection2(string header) {
		_header = header;
		_isEnabled = true;
		_allowsAnonymous = true;
		_serverUrl = string.Empty;
	}

	/// <summary>
	/// Both flags default to true; the URL is stored as given, null included.
	/// </summary>
	public ServerConnection2(string header, string serverUrl) {
		_header = header;
		_serverUrl = serverUrl;
		_isEnabled = true;
		_allowsAnonymous = true;
	}

	public ServerConnection2(string header, string serverUrl, bool isEnabled, bool allowsAnonymous) {
		_header = header;
		_isEnabled = isEnabled;
		_serverUrl = serverUrl;
		_allowsAnonymous = allowsAnonymous;
	}

	private readonly string _header;
	private readonly string _serverUrl;
	private readonly bool _isEnabled;
	private readonly bool _allowsAnonymous;
}
