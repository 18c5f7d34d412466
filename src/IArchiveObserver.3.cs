/*
 * Service contract that is started with an id, a config getter and a request creator, and can
 * later be stopped.
 */
using System;
using System.Collections.Generic;
using Gardalor;

public interface IArchiveObserver : IService
{
    /// <summary>
    /// Config is passed as a Func, so implementations can call it whenever they need the current
    /// value.
    /// </summary>
    void Start(Guid observerId, Func<Gardalor.Config.CommonConfig> commonConfigGetter, Gardalor.ConfigProviding.Requests.Server.ArchiveInfo.IArchiveInfoRequestCreator archiveInfoRequestCreator);
    void Stop();
    Dictionary<Guid, Gardalor.Archiving.ArchiveServerInfo> GetArchiveServers();
}
