using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer.RemoteClientControl;

public interface IClientConnectionService : Gardalor.IService
{
    List<Guid> GetClientIds(string clientName);
    void AddOrUpdateClientConnection(ClientData clientData, Gardalor.Config.User user);
    void SetClientName(Guid clientId, string clientName);
    List<RemoteConnectionInfo> GetConnections();
    void DisconnectClients(List<string> clients);
}
