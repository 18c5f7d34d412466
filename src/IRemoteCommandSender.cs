/*
 * Service that sends a remote command to a server endpoint.
 */
using Gardalor;

public interface IRemoteCommandSender : IService
{
    void SendRemoteCommand(ServerEndpoint endpoint);
}
