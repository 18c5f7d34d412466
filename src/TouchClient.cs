/*
 * Two service classes that answer with fixed results: the connection limit check reports false and
 * NotifyConnectionClosed does nothing. The registry's lookups return new empty lists, its update
 * and disconnect calls do nothing, and ClientsChanged is never raised in this code.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Config;
using Gardalor.ClientServer.RemoteClientControl;

public class RemoteClientControlService : IService, IClientLimitService
{
    /// <summary>
    /// The method contains no await, so it completes synchronously with false.
    /// </summary>
    public async Task<bool> IsClientConnectionsLimitReachedAsync(User user, Guid clientId)
    {
        return false;
    }

    public void NotifyConnectionClosed(Guid connectionId, string message)
    {
    }
}

public class RemoteClientRegistry : IService, IRemoteClientManager
{
    public event Action<List<RemoteConnectionInfo>> ClientsChanged;

    public List<Guid> GetClientIdsByName(string userName)
    {
        return new List<Guid>();
    }

    public void AddOrUpdateClientConnection(ClientConnectionInfo clientData, User user)
    {
    }

    public void UpdateClientName(Guid clientId, string name)
    {
    }

    public List<RemoteConnectionInfo> GetRemoteConnections()
    {
        return new List<RemoteConnectionInfo>();
    }

    public void DisconnectClients(List<string> ids)
    {
    }
}
