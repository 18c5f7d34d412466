/*
 * Service that creates a socket for a host and port and closes a socket it is given.
 */
using System.Net.Sockets;
using Gardalor;

public interface ISocketProvider : IService
{
    Socket CreateSocket(string host, int port);
    void CloseSocket(Socket socket);
}
