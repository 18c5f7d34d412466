/*
 * Service that sends commands and requests over web sockets, addressed by client Guid or by target
 * string, with each call returning a ClientMessage. Other calls cancel, acknowledge a request, or
 * fetch a client's response. SendCommandWithResult also takes its own JsonSerializerSettings.
 */
using System;
using Gardalor;
using Gardalor.ClientServer.WebSockets;
using Newtonsoft.Json;

public interface IWebSocketCommandSender : IService
{
	ClientMessage SendCommandWithResult(Guid clientId, CommandType commandType, SuccessParams successParams, JsonSerializerSettings serializerSettings);
	ClientMessage SendCommand(string target, BaseClientCommand command);
	ClientMessage SendCommand(string target, CommandType commandType);
	ClientMessage SendCommand(Guid clientId, CommandType commandType, string payload);
	ClientMessage SendRequest();
	ClientMessage ReceiveResponse();
	ClientMessage SendRequest(BaseClientCommand command);
	ClientMessage SendRequest(Guid clientId, CommandType commandType);
	ClientMessage SendAsync(BaseClientCommand command);
	ClientMessage SendTo(Guid clientId, CommandType commandType);
	ClientMessage Cancel(Guid clientId);
	ClientMessage Acknowledge(Guid requestId);
	ClientMessage GetResponse(Guid clientId);
}
