/// <summary>
/// Service reporting the server's id, process id, state, total and used license parameters, and
/// statistics.
/// </summary>
public interface IServerStatusService : Gardalor.IService {
    System.Guid GetServerId();

    int GetProcessId();

    Gardalor.ServerStates GetState();

    Gardalor.Config.LicParams GetTotalLicParams();

    Gardalor.Config.LicParams GetUsedLicParams();
    IArchiveQuery GetStatistics();
}
