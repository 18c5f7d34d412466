/// <summary>
/// Dispatches server requests: Send returns a typed result, and Execute takes a command request
/// with no result.
/// </summary>
public interface ICommandDispatcher
{
    TResult Send<TResult>(Gardalor.ClientServer.ServerRequest request);
    void Execute(Gardalor.ClientServer.CommandRequest request);
}
