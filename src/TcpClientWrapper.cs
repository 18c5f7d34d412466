/*
 * Passes an ITcpClient's members straight to an owned TcpClient, for connections opened directly
 * rather than through the push subsystem. It keeps no state of its own, so option values go
 * straight to the TcpClient whether they are set before or after Connect.
 */
using System;
using System.Net.Security;
using System.Net.Sockets;
using Gardalor;

public class TcpClientWrapper : IDisposable, ITcpClient
{
    readonly TcpClient m_tcpClient;

    public int Available
    {
        get { return m_tcpClient.Available; }
    }

    public Socket Client
    {
        get { return m_tcpClient.Client; }
        set { m_tcpClient.Client = value; }
    }

    public bool Connected
    {
        get { return m_tcpClient.Connected; }
    }

    public bool ExclusiveAddressUse
    {
        get { return m_tcpClient.ExclusiveAddressUse; }
        set { m_tcpClient.ExclusiveAddressUse = value; }
    }

    public LingerOption LingerState
    {
        get { return m_tcpClient.LingerState; }
        set { m_tcpClient.LingerState = value; }
    }

    public bool NoDelay
    {
        get { return m_tcpClient.NoDelay; }
        set { m_tcpClient.NoDelay = value; }
    }

    public int ReceiveBufferSize
    {
        get { return m_tcpClient.ReceiveBufferSize; }
        set { m_tcpClient.ReceiveBufferSize = value; }
    }

    public int ReceiveTimeout
    {
        get { return m_tcpClient.ReceiveTimeout; }
        set { m_tcpClient.ReceiveTimeout = value; }
    }

    public int SendBufferSize
    {
        get { return m_tcpClient.SendBufferSize; }
        set { m_tcpClient.SendBufferSize = value; }
    }

    public int SendTimeout
    {
        get { return m_tcpClient.SendTimeout; }
        set { m_tcpClient.SendTimeout = value; }
    }

    public TcpClientWrapper()
    {
        m_tcpClient = new TcpClient();
    }

    /// <summary>
    /// The factory picks InterNetworkV6 or InterNetwork here from the IPv6 setting.
    /// </summary>
    public TcpClientWrapper(AddressFamily family)
    {
        m_tcpClient = new TcpClient(family);
    }


    /// <summary>
    /// Close and Dispose do the same thing: both close the TcpClient.
    /// </summary>
    public void Close()
    {
        m_tcpClient.Close();
    }



    public void Connect(string hostname, int port)
    {
		// Name resolution and connecting both happen inside TcpClient.Connect, which blocks until
		// the connection succeeds or fails.
		m_tcpClient.Connect(hostname, port);
    }

    public NetworkStream GetStream()
    {
        return m_tcpClient.GetStream();
    }



    public void Dispose()
    {
        m_tcpClient.Close();
    }


}
