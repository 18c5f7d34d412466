#region

using Gardalor.ClientServer;

#endregion

/// <summary>
/// Passes requests straight to ServerConnection; Send casts the reply to T and throws if the
/// type does not match.
/// </summary>
internal class ServerRequestHandler : ICommandDispatcher
{
    public T Send<T>(ServerRequest request)
    {
        return (T)ServerConnection.SendRequest(request);
    }

    public void Execute(CommandRequest request)
    {
        ServerConnection.SendCommand(request);
    }
}
