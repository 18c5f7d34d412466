/*
 * Disposable session that spawns child sessions, chooses request processors, finds client
 * connections by id and runs socket commands.
 */
using System;

public interface IClientSession : Gardalor.IService, IDisposable
{
	IClientSession CreateChild();
	IRequestProcessor2 GetRequestProcessor<T>(T request) where T : IServerRequestInfo;
	ICommandHandler GetClientConnection(string clientId);
	ICommandProcessor ExecuteCommand(Gardalor.ClientServer.WebSockets.CommandType commandType, ISocketSession session);
}
