/*
 * Maps an IServerConnection to an IRequestProcessor, and a name to an ICommand handler.
 */
using Gardalor;
using System.ServiceModel;

public interface IRequestHandlerService: IService
{
    IRequestProcessor HandleRequest<T>(T connection) where T : IServerConnection;
    ICommand GetRequestHandler( string name );
}
