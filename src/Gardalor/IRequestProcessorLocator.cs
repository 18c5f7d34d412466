/*
 * Finds the processor for a request type, a command name or a web-socket command type.
 * BeginLifetimeScope returns a nested locator. The locator also listens for authentication-state
 * changes and can be disposed.
 */
using System;
using Gardalor.ClientServer.WebSockets;

namespace Gardalor
{
    public interface IRequestProcessorLocator : GisLogging.IAuthStateListener, IDisposable
    {
        IRequestProcessorLocator BeginLifetimeScope();

        IRequestProcessor GetRequestProcessor<TRequestType>(TRequestType request)
            where TRequestType : ActiveDirectoryAuthentication.ServerRequest;

        ActiveDirectoryAuthentication.CommandProcessor GetCommandProcessor(string commandName);

        ActiveDirectoryAuthentication.WebSocketCommandProcessor GetWebSocketCommandProcessor(CommandType commandType,
            ActiveDirectoryAuthentication.WebSocketConnectionController connectionController);
    }
}
