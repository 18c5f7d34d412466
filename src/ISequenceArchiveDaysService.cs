/*
 * Service contract that asynchronously returns sequence archive days for a list of channel ids
 * between two times.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;

public interface ISequenceArchiveDaysService : IService
{
	Task<List<SequenceArchiveDays>> GetSequenceArchiveDaysAsync(List<Guid> channelIds, DateTime fromTime, DateTime toTime);
}
