/*
 * Builds the connection objects the rest of the program talks through. For each request it chooses
 * between a push-subsystem transport and a plain TCP or HTTP one by the PushDeviceChannel flag.
 * Each TCP client is returned with Nagle disabled, buffers of at least 64 KB and equal send and
 * receive timeouts. Each web request is returned with fixed headers and the stored login as
 * credentials.
 */
using System.Net.Sockets;
using Gardalor.RealTimeFrameProviding;
using Gardalor;

public class ConnectionFactory : ITcpClientFactory
{
    private readonly IPushSubsystem m_pushSubsystem;
    private readonly ConnectionParameters m_conParams;

    public ConnectionFactory(IPushSubsystem pushSubsystem, ConnectionParameters conParams)
    {
        m_pushSubsystem = pushSubsystem;
        m_conParams = conParams;
    }

    /// <summary>
    /// Same as passing the parameters stored at construction to the overload below.
    /// </summary>
    public ITcpClient CreateTcpClient()
    {
        return CreateTcpClient(m_conParams);
    }

    public ITcpClient CreateTcpClient(ConnectionParameters conParams)
    {
        ITcpClient tcpClient;
        if (conParams.PushDeviceChannel)
        {
            tcpClient = new PushTcpClient(m_pushSubsystem);
        }
        else
        {
            tcpClient = new TcpClientWrapper(conParams.IsIpv6Enabled ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork);
        }
        tcpClient.NoDelay = true;
        // Buffers are only raised, never lowered: a client reporting 8192 becomes 65536, while one
        // already above 65536 keeps its size.
        if (tcpClient.ReceiveBufferSize < 65536)
            tcpClient.ReceiveBufferSize = 65536;
        if (tcpClient.SendBufferSize < 65536)
            tcpClient.SendBufferSize = 65536;
        // Timeouts are in milliseconds: 15000 normally, 45000 when the link is marked narrow.
        int timeout = 15000;
        if (conParams.IsNarrow)
            timeout *= 3;
        tcpClient.ReceiveTimeout = timeout;
        tcpClient.SendTimeout = timeout;
        return tcpClient;
    }

    /// <summary>
    /// Takes the transport choice from the stored parameters but the narrow and IPv6 settings from
    /// its arguments.
    /// </summary>
    public ITcpClient CreateTcpClient(bool isNarrow, bool ipv6Enabled)
    {
        ITcpClient tcpClient;
        if (m_conParams.PushDeviceChannel)
        {
            tcpClient = new PushTcpClient(m_pushSubsystem);
        }
        else
        {
            tcpClient = new TcpClientWrapper(ipv6Enabled ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork);
        }
        
        tcpClient.NoDelay = true;
        if (tcpClient.ReceiveBufferSize < 65536)
            tcpClient.ReceiveBufferSize = 65536;
        if (tcpClient.SendBufferSize < 65536)
            tcpClient.SendBufferSize = 65536;
        int timeout = 15000;
        if (isNarrow)
            timeout *= 3;
        tcpClient.ReceiveTimeout = timeout;
        tcpClient.SendTimeout = timeout;
        return tcpClient;
    }

    public IWebRequest CreateWebRequest(string queryPath)
    {
        IWebRequest request;
        if (m_conParams.PushDeviceChannel)
        {
            request = new PushWebRequest(m_pushSubsystem, m_conParams, queryPath);
        }
        else
        {
            request = new HttpWebRequestWrapper(m_conParams, queryPath);
        }
        // PushWebRequest leaves out the Connection header when KeepAlive is false and the user
        // agent line when it is empty, and builds its own Authorization header from the same login
        // and password.
        request.KeepAlive = false;
        request.AllowAutoRedirect = false;
        request.Accept = @"*/*";
        request.UserAgent = string.Empty;
        request.PreAuthenticate = true;
        request.Credentials = new System.Net.NetworkCredential(m_conParams.Login, m_conParams.Password);

        return request;
    }
}
