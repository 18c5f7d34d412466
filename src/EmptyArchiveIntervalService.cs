/*
 * Answers every interval request at once with a new empty list, whatever channels or time range
 * are asked for.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor.Archiving;

public class EmptyArchiveIntervalService : Gardalor.IService, IArchiveIntervalsProvider
{
    public Task<List<ArchiveDateTimeInterval>> GetArchiveIntervalsAsync(List<Guid> channelIds, DateTime from, DateTime to)
    {
        return Task.FromResult(new List<ArchiveDateTimeInterval>());
    }
}
