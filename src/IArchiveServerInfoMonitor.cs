/*
 * Service started for one observer with a config getter and an archive info request creator, then
 * stopped. While running it returns archive server info keyed by Guid. The config comes as a
 * function, not a value, so it can be read again on each call.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.ConfigProviding.Requests.Server.ArchiveInfo;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IArchiveServerInfoMonitor :
    IService
{
    void Start(Guid observerId, Func<CommonConfig> commonConfigGetter, IArchiveInfoRequestCreator archiveInfoRequestCreator);

    void Stop();

    Dictionary<Guid, ArchiveServerInfo> GetArchiveServersInfo();
}
#pragma warning restore 1591
