/*
 * Service that opens a socket to a host and port and closes a socket.
 */
using System.Net.Sockets;
using Gardalor;

public interface ISocketFactory : IService
{
    Socket CreateSocket(string host, int port);

    void CloseSocket(Socket socket);
}
