using System.Net;
using System.Net.Sockets;
using Gardalor;

public class SocketService : IService, ISocketFactory {
    /// <summary>
    /// Only literal IP addresses are accepted, never host names. The socket is IPv4 TCP only.
    /// </summary>
    public Socket CreateSocket(string a, int b) {
        if (!IPAddress.TryParse(a, out IPAddress _)) {
            throw new GardalorException("Не удалось получить корректный адрес. Возможно push система не проинициализирована.");
        }

        var c = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        c.Connect(a, b);
        return c;
    }

    /// <summary>
    /// A null socket is ignored.
    /// </summary>
    public void CloseSocket(Socket a) {
        a?.Close();
    }
}
