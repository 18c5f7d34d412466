/*
 * Service started with an observer id, a config getter delegate and a request creator, then
 * stopped; it returns archive servers keyed by Guid.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.ConfigProviding.Requests.Server.ArchiveInfo;

public interface IArchiveInfoObserver: IService  {
	void Start(Guid observerId, Func<CommonConfig> commonConfigGetter, IArchiveInfoRequestCreator archiveInfoRequestCreator);
	void Stop();
	Dictionary<Guid, ArchiveServerInfo> GetArchiveServers();
}
