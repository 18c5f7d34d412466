/// <summary>
/// Service that asynchronously returns archive time intervals for a list of channels within a start
/// and end time.
/// </summary>
public interface IArchiveIntervalAsyncService : Gardalor.IService {
    System.Threading.Tasks.Task<System.Collections.Generic.List<Gardalor.Archiving.ArchiveDateTimeInterval>> GetArchiveIntervalsAsync(System.Collections.Generic.List<System.Guid> channelIds, System.DateTime start, System.DateTime end);
}
