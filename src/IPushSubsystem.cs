using System.Net.Sockets;

/// <summary>
/// Connections to push devices (devices that connect to the server themselves): a socket to a
/// device port is opened through the device's own connection.
/// </summary>
public interface IPushSubsystem
{
    Socket CreateSocket(string deviceId, int port);

    void CloseConnection(Socket socket);

    void ReleaseSocket(Socket socket);
}
