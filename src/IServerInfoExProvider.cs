/*
 * Declares one asynchronous call returning the list of extended server information.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer;

// ReSharper disable once CheckNamespace
public interface IServerInfoExProvider : IService
{
	Task<List<ServerInfoEx>> GetServerInfoListAsync();
}
