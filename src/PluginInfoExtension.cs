/// <summary>
/// Read-only holder of a header name, server URL and enabled and secure flags, all set once in the
/// constructors. The shorter constructors chain down to the full one, defaulting the URL to an
/// empty string and both flags to true.
/// </summary>
public class PluginInfoExtension
{
	public PluginInfoExtension(string headerName)
		:this(headerName, string.Empty)
	{	}

	public PluginInfoExtension(string headerName, string serverUrl)
		:this(headerName, serverUrl, true, true)
	{	}

	public PluginInfoExtension(string headerName, string serverUrl, bool isEnabled, bool isSecure)
	{
		Header = headerName;
		_isEnabled = isEnabled;
		_isSecure = isSecure;
		ServerUrl = serverUrl;
	}


	/// <summary>
	/// Заголовок
	/// </summary>
	public string Header { get; }

	/// <summary>
	/// Ссылка для взаимодействия с сервером Макроскоп
	/// </summary>
	public string ServerUrl { get; }

	public bool IsEnabled => _isEnabled;


	public bool IsSecure => _isSecure;


	readonly bool _isEnabled;


	readonly bool _isSecure;
}
