using System.Net.Sockets;

/// <summary>
/// A TCP connection to a device: a plain socket (TcpClientWrapper) or one tunnelled through the
/// push subsystem (PushTcpClient).
/// </summary>
public interface ITcpClient
{
    int Available { get; }

    Socket Client { get; set; }

    bool Connected { get; }

    bool ExclusiveAddressUse { get; }

    LingerOption LingerState { get; }

    bool NoDelay { get; set; }

    int ReceiveBufferSize { get; set; }

    int ReceiveTimeout { get; set; }

    int SendBufferSize { get; set; }

    int SendTimeout { get; set; }

    void Close();

    void Connect(string hostname, int port);

    NetworkStream GetStream();
}
