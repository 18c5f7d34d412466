/*
 * Asynchronously returns archive date-time intervals for a list of channel ids between two times.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public interface IArchiveIntervalService : Gardalor.IService
{
    Task<List<Gardalor.Archiving.ArchiveDateTimeInterval>> GetArchiveIntervalsAsync(List<Guid> channelIds, DateTime from, DateTime to);
}
