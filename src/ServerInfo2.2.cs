/// <summary>
/// Immutable description of a server endpoint with its product version and OS type; the
/// constructor's serverIp and osVersion become Host and OsType.
/// </summary>
public sealed class ServerInfo2
{
    private readonly string _host;
    private readonly int _serverPort;
    private readonly string _productTypeVersion;
    private readonly string _osType;

    public ServerInfo2(
        string serverIp,
        int serverPort,
        string productTypeVersion,
        string osVersion)
    {
        _host = serverIp;
        _serverPort = serverPort;
        _productTypeVersion = productTypeVersion;
        _osType = osVersion;
    }

    public string Host => _host;

    public int ServerPort => _serverPort;

    public string ProductTypeVersion => _productTypeVersion;

    /// <summary>
    /// Тип операционной системы
    /// </summary>
    public string OsType => _osType;

    public string FormatEndpoint()
    {
        return $"{Host}:{ServerPort}";
    }

    /// <summary>
    /// Compares all four values with ordinal string equality, port first. Only this typed overload
    /// exists, so Equals(object) and GetHashCode keep reference semantics.
    /// </summary>
    public bool Equals(ServerInfo2 other)
    {
        if (other is null)
        {
            return false;
        }

        if (ServerPort != other.ServerPort)
        {
            return false;
        }

        if (Host != other.Host)
        {
            return false;
        }

        if (ProductTypeVersion != other.ProductTypeVersion)
        {
            return false;
        }

        if (OsType != other.OsType)
        {
            return false;
        }

        return true;
    }
}
