/*
 * Opens blocking IPv4 TCP connections to hosts given as literal IP addresses and closes sockets on
 * request.
 */
using System.Net;
using System.Net.Sockets;
using Gardalor;

public class SocketService : IService, ISocketFactory {
    public Socket CreateSocket(string host, int port) {
        // Host names that do not parse as an IP address are refused with GardalorException before
        // any socket is created.
        if (!IPAddress.TryParse(host, out IPAddress _)) {
            throw new GardalorException("Не удалось получить корректный адрес. Возможно push система не проинициализирована.");
        }

        var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        socket.Connect(host, port);
        return socket;
    }

    public void CloseSocket(Socket socket) {
        socket?.Close();
    }
}
