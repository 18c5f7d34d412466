using Gardalor;
using System;
using System.Net.WebSockets;
using System.Threading.Tasks;

public interface ISocketSession
{
    // данные аутентификации получены из Macroscop Cloud
    AuthInfo Auth { get; }

    // учетная запись сервера
    Guid ServerAccountId { get; }

    // данные аутентификации получены из конфига
    AuthInfo ServerAuth { get; }

    Task SendMessageAsync(WebSocketMessage message);
    /// <summary>
    /// Sends the close status and description to the peer.
    /// </summary>
    Task CloseAsync(WebSocketCloseStatus status, string description);
}
