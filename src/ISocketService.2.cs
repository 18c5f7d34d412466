/*
 * Service that connects a socket to a host and port and takes it back through ReleaseSocket.
 */
using System.Net.Sockets;
using Gardalor;

public interface ISocketService : IService
{
    Socket ConnectSocket(string host, int port);
    void ReleaseSocket(Socket socket);
}
