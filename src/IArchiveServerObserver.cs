using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.ConfigProviding.Requests.Server.ArchiveInfo;

public interface IArchiveServerObserver : IService
{
    /// <summary>
    /// The config comes in as a getter so each request reads the current configuration.
    /// </summary>
    void Start(Guid observerId, Func<CommonConfig> commonConfigGetter, IArchiveInfoRequestCreator archiveInfoRequestCreator);

    void Stop();

    Dictionary<Guid, ArchiveServerInfo> GetArchiveServers();
}
