/// <summary>
/// Holds an immutable description of one server connection: a header, a server URL, and active and
/// visible flags, all set only in a constructor. The one- and two-argument constructors default
/// both flags to true. The one-argument form sets the URL to an empty string rather than null.
/// </summary>
public class ServerConnection2
{
    private readonly string _header;
    private readonly string _serverUrl;
    private readonly bool _isActive;
    private readonly bool _isVisible;

    public string Header
    {
        get { return this._header; }
    }

    public string ServerUrl
    {
        get { return this._serverUrl; }
    }

    public bool IsActive
    {
        get { return this._isActive; }
    }

    public bool IsVisible
    {
        get { return this._isVisible; }
    }

    public ServerConnection2(string header)
    {
        this._header = header;
        this._isActive = true;
        this._isVisible = true;
        this._serverUrl = string.Empty;
    }

    public ServerConnection2(string header, string serverUrl)
    {
        this._header = header;
        this._serverUrl = serverUrl;
        this._isActive = true;
        this._isVisible = true;
    }

    public ServerConnection2(string header, string serverUrl, bool isActive, bool isVisible)
    {
        this._header = header;
        this._isActive = isActive;
        this._serverUrl = serverUrl;
        this._isVisible = isVisible;
    }
}
