using Gardalor.ClientServer;

/// <summary>
/// Прокси вызова команд и запросов у сервера
/// </summary>
internal class ServerRequestProxy : IServerRequestSender
{
    /// <summary>
    /// Выполнить запрос на сервере
    /// </summary>
    /// <typeparam name="T">Тип результата запроса</typeparam>
    /// <param name="request">Запрос</param>
    public T SendRequest<T>(ServerRequest request)
    {
        // The cast throws InvalidCastException if the server result is not a T.
        return (T)ServerConnection.SendRequest(request);
    }

    /// <summary>
    /// Выполнить команду на сервере
    /// </summary>
    /// <param name="request">Команда</param>
    public void SendCommand(CommandRequest request)
    {
        // The command result, if there is one, is not returned.
        ServerConnection.SendCommand(request);
    }
}
