/*
 * Service that fetches extended server info asynchronously as a Task.
 */
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Logger;

public interface IServerInfoExProvider : IService
{
    Task<ServerInfoEx> ReceiveServerInfoExAsync();
}
