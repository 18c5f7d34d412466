/*
 * Asynchronous service query that returns a task of ArchiveDateTimeInterval lists for a list of
 * channel Guids within a from–to DateTime window.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

public interface IArchiveIntervalReader : IService
{
    Task<List<ArchiveDateTimeInterval>> QueryArchiveIntervalsAsync( List<Guid> channelIds, DateTime from, DateTime to );
}
