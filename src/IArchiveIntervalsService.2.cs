/*
 * Service contract that asynchronously returns archive intervals for a list of channel ids between
 * two times; callers await the task to get the list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;

public interface IArchiveIntervalsService : IService
{
	Task<List<ArchiveDateTimeInterval>> GetArchiveIntervalsAsync(List<Guid> channelIds, DateTime fromTime, DateTime toTime);
}
