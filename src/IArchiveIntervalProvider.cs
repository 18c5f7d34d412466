/*
 * Service that asynchronously returns archive date-time intervals for a list of channels within a
 * time range whose bounds the parameter names mark as UTC.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;

public interface IArchiveIntervalProvider : IService
{
    Task<List<ArchiveDateTimeInterval>> GetArchiveIntervalsAsync(List<Guid> channels,
        DateTime fromTimeUtc, DateTime toTimeUtc);
}
