using System.Net.Sockets;
using Gardalor;

/// <summary>
/// Интерфейс фабрики сокетов
/// </summary>
public interface ISocketFactory : IService {
    /// <summary>
    /// Создает и подключает сокет без таймаута
    /// </summary>
    /// <param name="ipAdress">IP-адрес</param>
    /// <param name="port">Порт</param>
    Socket CreateSocket(string ipAdress, int port);

    /// <summary>
    /// Закрывает и освобождает созданный
    /// </summary>
    /// <param name="clientSocket">Сокет</param>
    void CloseSocket(Socket clientSocket);
}
