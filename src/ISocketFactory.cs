using Gardalor;
using System.Net.Sockets;

/// <summary>
/// Service that creates sockets for a host and port and takes sockets back for release.
/// </summary>
public interface ISocketFactory : IService
{
    Socket CreateSocket(string host, int port);
    void ReleaseSocket(Socket socket);
}
