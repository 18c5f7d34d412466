/*
 * Returns, asynchronously, the archive time intervals for the given channels between from and to.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;

public interface IArchiveIntervalProvider: IService  {
	Task<List<ArchiveDateTimeInterval>> GetArchiveIntervalsAsync(List<Guid> channelIds, DateTime from, DateTime to);
}
