/*
 * Service that builds WebSocket messages: responses, commands, events, error responses,
 * disconnects and empty messages. Every member returns a WebSocketMessage. Clients are named by
 * string id in two CreateCommand overloads, but by Guid in CreateCommandForClient and
 * CreateDisconnect. Only CreateResponseCommand takes JSON serializer settings.
 */
using System;
using Gardalor.ClientServer.WebSockets;
using Newtonsoft.Json;

public interface IWebSocketCommandBuilder : Gardalor.IService
{
	WebSocketMessage CreateResponseCommand(Guid requestId, CommandType commandType, SuccessParams successParams, JsonSerializerSettings serializerSettings);
	WebSocketMessage CreateCommand(string clientId, BaseClientCommand command);
	WebSocketMessage CreateCommand(string clientId, CommandType commandType);
	WebSocketMessage CreateCommand(Guid requestId, CommandType commandType, string data);
	WebSocketMessage BuildCommand();
	WebSocketMessage CreateEmptyCommand();
	WebSocketMessage BuildCommand(BaseClientCommand command);
	WebSocketMessage BuildCommand(Guid requestId, CommandType commandType);
	WebSocketMessage SendCommand(BaseClientCommand command);
	WebSocketMessage CreateCommandForClient(Guid clientId, CommandType commandType);
	WebSocketMessage CreateEvent(Guid eventId);
	WebSocketMessage CreateErrorResponse(Guid requestId);
	WebSocketMessage CreateDisconnect(Guid clientId);
}
