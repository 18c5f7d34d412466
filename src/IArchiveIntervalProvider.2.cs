/*
 * Service that asynchronously returns archive date-time intervals for a list of channel ids
 * between a start and an end time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;

public interface IArchiveIntervalProvider : IService
{
    Task<List<ArchiveDateTimeInterval>> GetArchiveIntervals(List<Guid> channelIds, DateTime startTime, DateTime endTime);
}
