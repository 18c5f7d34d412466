/*
 * Declares a registry of client connections: add or update from a config and user, find ids by
 * user name, disconnect by Guid, list remote connections, and kick clients.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.RemoteClientControl;
using Gardalor.Config;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
public interface IClientConnectionRegistry : IService
{
	List<System.Guid> GetClientIdsByName(string userName);

	void AddOrUpdateClientConnection(ClientConfig clientData, User user);

	void DisconnectClient(System.Guid guid, string clientVersion);

	List<RemoteConnectionInfo> GetRemoteConnections();

	void KickClients(List<string> acceptedConnectionIds);
}
