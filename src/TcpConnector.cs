/*
 * Opens and closes blocking IPv4 TCP client sockets for callers that pass a numeric address.
 */
using System.Net;
using System.Net.Sockets;
using Gardalor;

public class TcpConnector : IService, ISocketFactory
{
    public Socket CreateSocket(string host, int port)
    {
        IPAddress address;
        // Only literal IP addresses pass. A host name fails parsing and raises GardalorException
        // before any socket is created.
        if (!IPAddress.TryParse(host, out address))
        {
            throw new GardalorException("Could not get the correct address." 
                 + "Perhaps Push system is not initialized.");
        }
        Socket result = new Socket(AddressFamily.InterNetwork, 
            SocketType.Stream, ProtocolType.Tcp);
        result.Connect(host, port);
        return result;
    }

    public void CloseSocket(Socket socket)
    {
        // A null socket is ignored.
        if (socket != null)
            socket.Close();
    }
}
