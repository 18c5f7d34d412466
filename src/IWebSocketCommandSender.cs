/*
 * Service that sends, queues, cancels, removes, waits on and aborts client commands, flushes the
 * queue, and looks up status or result by command id. Every method returns a CommandResult.
 */
using System;
using Gardalor;
using Gardalor.ClientServer.WebSockets;
using Newtonsoft.Json;

public interface IWebSocketCommandSender : IService
{
    /// <summary>
    /// Only the direct send takes Newtonsoft.Json serializer settings, together with success
    /// parameters.
    /// </summary>
    CommandResult SendCommand(Guid clientId, CommandType commandType, SuccessParams successParams, JsonSerializerSettings serializerSettings);
    CommandResult QueueCommand(string clientName, BaseClientCommand command);
    /// <summary>
    /// The queue overloads address a client by name or by Guid, and only the Guid form carries a
    /// string data payload.
    /// </summary>
    CommandResult QueueCommand(string clientName, CommandType commandType);
    CommandResult QueueCommand(Guid clientId, CommandType commandType, string data);
    CommandResult CancelCommand();
    CommandResult FlushCommands();
    CommandResult CancelCommand(BaseClientCommand command);
    CommandResult CancelCommand(Guid clientId, CommandType commandType);
    CommandResult RemoveCommand(BaseClientCommand command);
    CommandResult WaitForCommand(Guid clientId, CommandType commandType);
    CommandResult GetCommandStatus(Guid commandId);
    CommandResult GetCommandResult(Guid commandId);
    CommandResult AbortCommand(Guid commandId);
}
