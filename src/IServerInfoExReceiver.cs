/*
 * Service that fetches a ServerInfoEx asynchronously, returning it as a Task.
 */
using Gardalor;
using System.ServiceModel;

public interface IServerInfoExReceiver : IService
{
    System.Threading.Tasks.Task<Gardalor.ClientServer.ServerInfoEx> ReceiveServerInfoExAsync();
}
