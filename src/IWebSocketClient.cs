/*
 * WebSocket client session with local and remote auth info and a session id. It sends
 * ClientMessage values and closes with a status and description.
 */
using System;
using System.Net.WebSockets;
using System.Threading.Tasks;
using Gardalor;

public interface IWebSocketClient
{
    AuthInfo LocalAuthInfo { get; }
    Guid SessionId { get; }
    AuthInfo RemoteAuthInfo { get; }

    Task SendMessageAsync(ClientMessage message);
    Task CloseAsync(WebSocketCloseStatus closeStatus, string statusDescription);
}
