/*
 * Presents a TCP client whose socket is supplied by the push subsystem rather than opened
 * directly. Option setters write both to the wrapped TcpClient and to private copies. Connect
 * swaps in a socket from CreateSocket and then replays those copies onto it through SetSettings.
 * Close returns the socket to the push subsystem, while Dispose closes the wrapped TcpClient.
 */
using System;
using System.Net.Sockets;
using Gardalor.RealTimeFrameProviding;
using Gardalor;

public class PushTcpClient : IDisposable, ITcpClient
{
    readonly TcpClient tcpClient;
    readonly IPushSubsystem m_pushSubsystem;
    private bool noDelay;
    private int receiveBufferSize;
    private int receiveTimeout;
    private int sendBufferSize;
    private int sendTimeout;

    public int Available
    {
        get { return tcpClient.Available; }
    }

    public Socket Client
    {
        get { return tcpClient.Client; }
        set { tcpClient.Client = value; }
    }

    public bool Connected
    {
        get { return tcpClient.Connected; }
    }

    public bool ExclusiveAddressUse
    {
        get { return tcpClient.ExclusiveAddressUse; }
    }

    public LingerOption LingerState
    {
        get { return tcpClient.LingerState; }
    }

    /// <summary>
    /// Getters read the live TcpClient, so they report the current socket's values rather than the
    /// cached copies.
    /// </summary>
    public bool NoDelay
    {
        get { return tcpClient.NoDelay; }
        set
        {
            noDelay = value;
            tcpClient.NoDelay = value;
        }
    }

    public int ReceiveBufferSize
    {
        get { return tcpClient.ReceiveBufferSize; }
        set
        {
            receiveBufferSize = value;
            tcpClient.ReceiveBufferSize = value;
        }
    }

    public int ReceiveTimeout
    {
        get { return tcpClient.ReceiveTimeout; }
        set
        {
            receiveTimeout = value;
            tcpClient.ReceiveTimeout = value;
        }
    }

    public int SendBufferSize
    {
        get { return tcpClient.SendBufferSize; }
        set
        {
            sendBufferSize = value;
            tcpClient.SendBufferSize = value;
        }
    }

    public int SendTimeout
    {
        get { return tcpClient.SendTimeout; }
        set
        {
            sendTimeout = value;
            tcpClient.SendTimeout = value;
        }
    }

    /// <summary>
    /// The buffer sizes start at the TcpClient's defaults, since the factory only raises them and
    /// may leave them unset; the other fields stay at zero until set.
    /// </summary>
    public PushTcpClient(IPushSubsystem pushSubsystem)
    {
        if (pushSubsystem == null)
        {
            throw new ArgumentNullException("pushSubsystem");
        }
        m_pushSubsystem = pushSubsystem;
        tcpClient = new TcpClient();
        receiveBufferSize = tcpClient.ReceiveBufferSize;
        sendBufferSize = tcpClient.SendBufferSize;
    }

    public void Close()
    {
      // Hands the current socket back to the push subsystem instead of closing the TcpClient;
      // Dispose does the latter.
      m_pushSubsystem.CloseConnection(Client);
    }

    public void Connect(string hostname, int port)
    {
        if (m_pushSubsystem == null)
        {
            throw new SocketException();
        }
        // The socket from CreateSocket has none of the options set earlier, so SetSettings must
        // run after the swap.
        Client = m_pushSubsystem.CreateSocket(hostname, port);
        SetSettings();
    }

    private void SetSettings()
    {
        // Each setter writes the cached value back to its field and onto the new socket. A timeout
        // never set reapplies zero, which TcpClient treats as no timeout.
        NoDelay = noDelay;
        ReceiveBufferSize = receiveBufferSize;
        ReceiveTimeout = receiveTimeout;
        SendBufferSize = sendBufferSize;
        SendTimeout = sendTimeout;
    }

    public NetworkStream GetStream()
    {
        return tcpClient.GetStream();
    }

    public void Dispose()
    {
        tcpClient.Close();
    }
}
