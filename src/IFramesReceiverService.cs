/*
 * Creates a receiver factory from an item store and another factory, and queries session info per
 * server.
 */
using Gardalor;

public interface IFramesReceiverService : IService
{
    IFramesReceiverFactory CreateReceiver(IItemStore store, IFramesReceiverFactory receiverFactory);
    SessionInfo GetSessionInfo(AuthInfo authInfo, string serverUrl);
}
