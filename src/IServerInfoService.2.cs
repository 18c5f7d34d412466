/*
 * Service that fetches extended server information asynchronously as a Task of ServerInfoEx.
 */
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer;

public interface IServerInfoService : IService
{
    Task<ServerInfoEx> ReceiveServerInfoExAsync();
}
