public sealed class ServerItem
{
    readonly string _address;
    readonly int _serverPort;
    readonly string _productTypeVersion;
    readonly string _osType;

    public ServerItem(string address, int serverPort, string productTypeVersion, string osType)
    {
        _address = address;
        _serverPort = serverPort;
        _productTypeVersion = productTypeVersion;
        _osType = osType;
    }

    public string Address
    {
        get { return _address; }
    }

    public int ServerPort
    {
        get { return _serverPort; }
    }

    public string ProductTypeVersion
    {
        get { return _productTypeVersion; }
    }

    public string OsType
    {
        get { return _osType; }
    }

    public string GetEndpointString()
    {
        return string.Format("{0}:{1}", Address, ServerPort);
    }

    /// <summary>
    /// Compares all four values, so a server that changes version or OS on the same endpoint counts
    /// as a different server.
    /// </summary>
    public bool IsSameServer(ServerItem other)
    {
        if (other == null)
            return false;

        if (ServerPort != other.ServerPort)
            return false;

        if (Address != other.Address)
            return false;

        if (ProductTypeVersion != other.ProductTypeVersion)
            return false;

        if (OsType != other.OsType)
            return false;

        return true;
    }
}
