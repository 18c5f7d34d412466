/*
 * Service with a Start/Stop lifecycle whose results are read as a dictionary of ArchiveServerInfo
 * keyed by Guid.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using Gardalor.ConfigProviding.Requests.Server.ArchiveInfo;

public interface IArchiveObserverService : IService
{
   /// <summary>
   /// Config arrives as a Func rather than a value, so each invocation of the getter can yield a
   /// different CommonConfig.
   /// </summary>
   void Start(Guid observerId, Func<CommonConfig> commonConfigGetter,
       IArchiveInfoRequestCreator archiveInfoRequestCreator);

    void Stop();
    Dictionary<Guid, ArchiveServerInfo> GetServerInfos();
}
