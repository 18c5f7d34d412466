/*
 * Service that creates a socket for a host and port, and closes a given socket.
 */
using System.Net.Sockets;
using Gardalor;

public interface ISocketFactory : IService
{
    Socket CreateSocket(string host, int port);
    void CloseSocket(Socket socket);
}
