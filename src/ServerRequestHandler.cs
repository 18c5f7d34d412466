#region

using Gardalor.ClientServer;

#endregion

/// <summary>
/// Passes requests straight to ServerRequestDispatcher; Send casts the reply to T and throws if the
/// type does not match.
/// </summary>
internal class ServerRequestHandler : ICommandDispatcher
{
    public T Send<T>(ServerRequest request)
    {
        return (T)ServerRequestDispatcher.Send(request);
    }

    public void Execute(CommandRequest request)
    {
        ServerRequestDispatcher.Execute(request);
    }
}
