/*
 * Executes server requests that return a typed result, which may be null, and submits commands.
 */
using JetBrains.Annotations;

public interface IRequestDispatcher
{
    [CanBeNull] TResult ExecuteRequest<TResult>(Gardalor.ClientServer.ServerRequest request);
    void SubmitCommand(Gardalor.ClientServer.CommandRequest command);
}
