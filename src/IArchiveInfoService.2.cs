/*
 * Service with Start and Stop that exposes archive server information keyed by Guid.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.ConfigProviding.Requests.Server.ArchiveInfo;

public interface IArchiveInfoService : IService
{
    /// <summary>
    /// Takes a function that returns CommonConfig, not a config value, plus a request creator.
    /// </summary>
    void Start(Guid observerId, Func<CommonConfig> commonConfigGetter, IArchiveInfoRequestCreator archiveInfoRequestCreator);
    void Stop();
    Dictionary<Guid, ArchiveServerInfo> GetArchiveServerInfos();
}
