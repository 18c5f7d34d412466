/*
 * Service that opens a socket to a host and port and closes a given socket.
 */
using System.Net.Sockets;
using Gardalor;

public interface ISocketConnector : Gardalor.IService
{
    Socket ConnectSocket(string host, int port);
    void CloseSocket(Socket socket);
}
