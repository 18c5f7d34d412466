/*
 * Service contract that opens a Socket to a host and port and closes it.
 */
using System.Net.Sockets;

namespace Gardalor
{
    public interface ISocketProvider : Gardalor.IService
    {
        Socket OpenSocket(string host, int port);
        void CloseSocket(Socket socket);
    }
}
