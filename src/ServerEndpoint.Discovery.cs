/*
 * Adds to ServerEndpoint the address, product and OS fields that server discovery reports, plus
 * helpers to print and compare endpoints.
 */
using System;

using Gardalor.Config;

public partial class ServerEndpoint
{
    private readonly string _ipAddress;
    private readonly string _productTypeVersion;
    private readonly string _osType;

    public string IpAddress
    {
        get { return _ipAddress; }
    }

    public string ProductTypeVersion
    {
        get { return _productTypeVersion; }
    }

    public string OsType
    {
        get { return _osType; }
    }

    public ServerEndpoint(string ipAddress, int serverPort, string productTypeVersion, string osType)
    {
        _ipAddress = ipAddress;
        _serverPort = serverPort;
        _productTypeVersion = productTypeVersion;
        _osType = osType;
    }

    public string GetEndpointText()
    {
        return String.Format("{0}:{1}", IpAddress, ServerPort);
    }

    /// <summary>
    /// Two endpoints count as the same only if port, address, product version and OS type all
    /// match, with strings compared ordinally and case-sensitively; null gives false.
    /// </summary>
    public bool IsSameServer(ServerEndpoint info)
    {
        if (info == null)
        {
            return false;
        }

        if (ServerPort != info.ServerPort)
        {
            return false; 
        }

        if (IpAddress != info.IpAddress)
        {
            return false; 
        }

        if (ProductTypeVersion != info.ProductTypeVersion)
        {
            return false; 
        }

        if (OsType != info.OsType)
        {
            return false; 
        }

        return true;
    }
}
