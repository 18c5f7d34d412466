using System;
using Gardalor;

/// <summary>
/// Authenticated WebSocket session; CloseAsync uses the standard WebSocket close status and
/// description.
/// </summary>
public interface IAuthenticatedSession
{
    AuthInfo AuthInfo { get; }
    Guid ServerId { get; }
    AuthInfo ServerAuth { get; }
    System.Threading.Tasks.Task SendAuthRequestAsync(CommandResult message);
    System.Threading.Tasks.Task CloseAsync(System.Net.WebSockets.WebSocketCloseStatus closeStatus, string closeStatusDescription);
}
