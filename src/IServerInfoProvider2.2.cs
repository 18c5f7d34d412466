/*
 * Server service exposing license state and totals, server id, endpoint status, server state, and
 * settings that can be read and replaced, plus two snapshots returned as an archive query service
 * and a config change tracker.
 */
using System;
using Gardalor;
using Gardalor.Config;

/// <summary>Интерфейс сервера.</summary>
public interface IServerInfoProvider2 : IService
{
    bool IsLicensed { get; }
    Guid GetServerId();
    ServerEndpoint GetStatusInfo();
    ServerStates GetServerState();
    LicParams GetTotalLicParams();

    /// <summary> Statistics snapshot. </summary>
    IArchiveQueryService GetStatusSnapshot();

    void SetNewServerSettings(ServerSettings serverSettings);
    ServerSettings GetServerSettings();
    IConfigChangeTracker GetLicenseSnapshot();
}
