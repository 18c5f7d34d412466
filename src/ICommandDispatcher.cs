/*
 * Dispatches server requests that return a typed result, and commands that return none.
 */
using Gardalor.ClientServer;

public interface ICommandDispatcher
{
    T ExecuteRequest<T>(ServerRequest request);
    void ExecuteCommand(CommandRequest command);
}
