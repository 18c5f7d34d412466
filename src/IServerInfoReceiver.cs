/*
 * Service that fetches extended server info asynchronously, as a task.
 */
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IServerInfoReceiver :
    IService
{
    Task<ServerInfoEx> ReceiveServerInfoExAsync();
}
#pragma warning restore 1591
