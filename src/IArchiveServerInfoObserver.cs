using Gardalor;
using System;
using System.Collections.Generic;
using Archiving = Gardalor.Archiving;
using Config = Gardalor.Config;
using ConfigProviding = Gardalor.ConfigProviding;

/// <summary>
/// The config getter is a Func and is called when needed, not once at Start. This lets it see
/// configuration changes made after Start.
/// </summary>
public interface IArchiveServerInfoObserver : IService
{
    void Start(
        Guid observerId,
        Func<Config.CommonConfig> commonConfigGetter,
        ConfigProviding.Requests.Server.ArchiveInfo.IArchiveInfoRequestCreator archiveInfoRequestCreator);

    void Stop();

    Dictionary<Guid, Archiving.ArchiveServerInfo> GetArchiveServerInfos();
}
