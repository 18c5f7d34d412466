/*
 * Service that asynchronously fetches archive date-time intervals for a list of channels between a
 * from time and a to time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;

public interface IArchiveIntervalService : IService
{
    Task<List<ArchiveDateTimeInterval>> GetArchiveIntervals(List<Guid> channelIds, DateTime from, DateTime to);
}
