/*
 * Archive query contracts: an async service listing recorded intervals for several channels in a
 * time window, and a source returning a capped number of original video fragments for one source.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;

public interface IArchiveIntervalService : IService
{
    Task<List<ArchiveDateTimeInterval>> GetArchiveIntervalsAsync(List<Guid> channelIds, DateTime fromTime, DateTime toTime);
}

public interface IVideoFragmentSource
{
    List<VideoFragment> GetOriginalFragments(Guid srcId, DateTime fromTime, DateTime toTime, int maxObjectsNum, AuthInfo authInfo);
}
