/// <summary>
/// Service with the same asynchronous interval query signature as IArchiveIntervalAsyncService,
/// under a separate contract.
/// </summary>
public interface IArchiveIntervalProvider : Gardalor.IService {
    System.Threading.Tasks.Task<System.Collections.Generic.List<Gardalor.Archiving.ArchiveDateTimeInterval>> GetArchiveIntervalsAsync(System.Collections.Generic.List<System.Guid> channelIds, System.DateTime start, System.DateTime end);
}
