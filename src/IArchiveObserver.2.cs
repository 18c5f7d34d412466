/*
 * Service that is started with an observer id, a getter for the common config and a request
 * creator, can be stopped, and returns archive servers keyed by Guid.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.ConfigProviding.Requests.Server.ArchiveInfo;
using System;
using System.Collections.Generic;

public interface IArchiveObserver : IService
{
	/// <summary>
	/// The config arrives as a Func, so each invocation can read the current value.
	/// </summary>
	void Start(Guid observerId, Func<CommonConfig> commonConfigGetter, IArchiveInfoRequestCreator archiveInfoRequestCreator);
	void Stop();
    Dictionary<Guid, ArchiveServerInfo> GetArchiveServers();
}
