/*
 * Service exposing server id, state, license validity and totals, node and storage info, a config
 * watcher, and get and set access to server settings.
 */
using System;
using Gardalor;
using Gardalor.Config;

public interface IServerInfoService : IService
{
    bool IsLicenseValid { get; }
    Guid GetServerId();
    ActivationContext GetNodeInfo();
    ServerStates GetServerState();
    LicParams GetTotalLicParams();
    IArchiveReader2 GetStorageInfo();
    void SetNewServerSettings(ServerSettings serverSettings);
    ServerSettings GetServerSettings();
    IConfigWatcher GetConfigWatcher();
}
