/*
 * Archive info service that is started with an observer id, a config getter and a request creator,
 * stopped with Stop, and queried for archive servers keyed by id.
 */
using System;
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.ConfigProviding.Requests.Server.ArchiveInfo;
using Gardalor.Config;

public interface IArchiveInfoService : Gardalor.IService
{
    void Start(Guid observerId, Func<CommonConfig> commonConfigGetter, IArchiveInfoRequestCreator archiveInfoRequestCreator);
    void Stop();
    Dictionary<Guid, ArchiveServerInfo> GetArchiveServers();
}
