/*
 * Service contract that asynchronously returns archive date-time intervals for a list of channel
 * Guids between a start and an end time.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;

public interface IArchiveFileInfoService : IService
{
    Task<List<ArchiveDateTimeInterval>> GetArchiveIntervalsAsync(List<Guid> channels, DateTime startTime, DateTime endTime);
}
