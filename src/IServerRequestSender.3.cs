/*
 * Sends requests that expect a typed response, and commands that return nothing.
 */
using Gardalor.ClientServer;

public interface IServerRequestSender
{
    TResponse SendRequest<TResponse>(ServerRequest request);
    void SendCommand(CommandRequest command);
}
