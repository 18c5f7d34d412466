/*
 * Asynchronously returns archive date-time intervals for channel ids between two times, with the
 * same signature as IArchiveIntervalService.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public interface IRemoteArchiveIntervals : Gardalor.IService
{
    Task<List<Gardalor.Archiving.ArchiveDateTimeInterval>> GetArchiveIntervalsAsync(List<Guid> channelIds, DateTime from, DateTime to);
}
