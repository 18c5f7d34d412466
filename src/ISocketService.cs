/*
 * Service that opens a Socket to a host and port, and closes it.
 */
using System.Net.Sockets;

public interface ISocketService : Gardalor.IService
{
    Socket OpenSocket(string host, int port);
    void CloseSocket(Socket socket);
}
