/// <summary>
/// Immutable holder of a header string, a server URL and two flags for being enabled and for
/// logging. The one- and two-argument constructors set both flags to true, and the one-argument
/// form uses an empty URL. The four-argument form takes every value as given.
/// </summary>
public class KeyHandler
{
    private readonly string _header;
    private readonly string _serverUrl;
    private readonly bool _isEnabled;
    private readonly bool _isLoggingEnabled;

    public string Header
    {
        get
        {
            return _header;
        }
    }

    public string ServerUrl
    {
        get
        {
            return _serverUrl;
        }
    }

    public bool IsEnabled
    {
        get
        {
            return _isEnabled;
        }
    }

    public bool IsLoggingEnabled
    {
        get
        {
            return _isLoggingEnabled;
        }
    }

    public KeyHandler(string header)
    {
        _header = header;
        _isEnabled = true;
        _isLoggingEnabled = true;
        _serverUrl = string.Empty;
    }

    public KeyHandler(string header, string serverUrl)
    {
        _header = header;
        _serverUrl = serverUrl;
        _isEnabled = true;
        _isLoggingEnabled = true;
    }

    public KeyHandler(string header, string serverUrl, bool isEnabled, bool isLoggingEnabled)
    {
        _header = header;
        _isEnabled = isEnabled;
        _serverUrl = serverUrl;
        _isLoggingEnabled = isLoggingEnabled;
    }
}
