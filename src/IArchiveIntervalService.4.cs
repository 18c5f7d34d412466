/*
 * Takes the same channel-list and from–to window arguments as IArchiveIntervalReader under the
 * name FindArchiveIntervalsAsync, and returns a task of interval lists.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

public interface IArchiveIntervalService : IService
{
    Task<List<ArchiveDateTimeInterval>> FindArchiveIntervalsAsync( List<Guid> channelIds, DateTime from, DateTime to );
}
