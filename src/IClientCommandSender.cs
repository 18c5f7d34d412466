/*
 * Service for sending, resending, cancelling and querying commands to clients, addressed either by
 * a connection id string or by a client Guid. Every method returns a value of type
 * _tMaff8QgJFEdTlMjbLFriVVYKKn, including the status and pending-command queries.
 * SendCommandWithSettings passes JSON serializer settings along with success parameters. The
 * parameterless ResendCommand and CancelPendingCommands take no target client or command.
 */
using System;
using Gardalor.ClientServer.WebSockets;
using Newtonsoft.Json;

public interface IClientCommandSender : Gardalor.IService {
    _tMaff8QgJFEdTlMjbLFriVVYKKn SendCommandWithSettings(Guid clientId, CommandType commandType, SuccessParams successParams, JsonSerializerSettings serializerSettings);
    _tMaff8QgJFEdTlMjbLFriVVYKKn SendCommand(string connectionId, BaseClientCommand command);
    _tMaff8QgJFEdTlMjbLFriVVYKKn SendCommand(string connectionId, CommandType commandType);
    _tMaff8QgJFEdTlMjbLFriVVYKKn SendCommand(Guid clientId, CommandType commandType, string data);
    _tMaff8QgJFEdTlMjbLFriVVYKKn ResendCommand();
    _tMaff8QgJFEdTlMjbLFriVVYKKn CancelPendingCommands();
    _tMaff8QgJFEdTlMjbLFriVVYKKn ResendCommand(BaseClientCommand command);
    _tMaff8QgJFEdTlMjbLFriVVYKKn ResendCommand(Guid clientId, CommandType commandType);
    _tMaff8QgJFEdTlMjbLFriVVYKKn CancelCommand(BaseClientCommand command);
    _tMaff8QgJFEdTlMjbLFriVVYKKn GetCommandStatus(Guid clientId, CommandType commandType);
    _tMaff8QgJFEdTlMjbLFriVVYKKn RemoveCommandsFor(Guid clientId);
    _tMaff8QgJFEdTlMjbLFriVVYKKn ResetCommandsFor(Guid clientId);
    _tMaff8QgJFEdTlMjbLFriVVYKKn HasPendingCommands(Guid clientId);
}
