/*
 * Service that is started with an observer id, a common-config getter and an archive-info request
 * creator. It can be reset and returns archive servers keyed by Guid.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.ConfigProviding.Requests.Server.ArchiveInfo;
using System;
using System.Collections.Generic;

public interface IArchiveObserver : IService
{
    void Start(Guid observerId, Func<CommonConfig> commonConfigGetter, IArchiveInfoRequestCreator archiveInfoRequestCreator);
    void Reset();

    Dictionary<Guid, ArchiveServerInfo> GetArchiveServers();
}
