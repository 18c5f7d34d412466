/*
 * Service that fetches extended server information asynchronously.
 */
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer;

public interface IServerInfoProvider: IService  {
	Task<ServerInfoEx> GetServerInfoAsync();
}
