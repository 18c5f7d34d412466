/*
 * Asynchronously returns archive intervals for the given channels between a start time and an end
 * time.
 */
using Gardalor.Archiving;
using System.Collections.Generic;
using System.Threading.Tasks;

public interface IArchiveIntervalProvider2 : Gardalor.IService {
    Task<List<ArchiveDateTimeInterval>> GetArchiveIntervalsAsync(List<System.Guid> channelIds, System.DateTime startTime, System.DateTime endTime);
}
