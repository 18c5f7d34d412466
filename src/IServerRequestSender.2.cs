/*
 * Sends requests that return a typed result, and commands that return nothing.
 */
using Gardalor.ClientServer;

public interface IServerRequestSender {
	TResult SendRequest<TResult>(ServerRequest request);
	void SendCommand(CommandRequest request);
}
