/*
 * Service that tracks remote client connections. It finds client ids by name, which returns a
 * list, adds or updates a connection together with its user, renames a client, lists connections,
 * and disconnects clients by name.
 */
using Gardalor;
using Gardalor.ClientServer.RemoteClientControl;
using Gardalor.Config;
using System;
using System.Collections.Generic;

public interface IRemoteClientManager : IService
{
    List<Guid> GetClientIdsByName(string clientName);
    void AddOrUpdateClientConnection(ClientConnectionInfo clientData, User user);
    void UpdateClientName(Guid clientId, string clientName);
    List<RemoteConnectionInfo> GetRemoteConnections();
    void DisconnectClients(List<string> clientNames);
}
