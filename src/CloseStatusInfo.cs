/*
 * Wraps one read-only WebSocketCloseStatusExtension, set once at construction; the parameterless
 * constructor uses WebSocketCloseStatusExtension.Empty.
 */
using Gardalor.ClientServer.WebSockets;

public class CloseStatusInfo
{
    private readonly WebSocketCloseStatusExtension _reason;

    public CloseStatusInfo()
    {
        _reason = WebSocketCloseStatusExtension.Empty;
    }

    public CloseStatusInfo(WebSocketCloseStatusExtension reason)
    {
        _reason = reason;
    }

    public WebSocketCloseStatusExtension CloseStatus { get { return _reason; } }
}
