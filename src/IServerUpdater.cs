/*
 * Server update service. StartUpdate takes a package file path, and the state is read through
 * ServerUpdateState and written through SetUpdateState. An update can then be cancelled or
 * applied.
 */
using Gardalor;
using Gardalor.ServerUpdate;

public interface IServerUpdater : IService {
    void StartUpdate(string filePath);
    ServerUpdateInfo GetUpdateInfo();
    ServerUpdateStates ServerUpdateState { get; }

    string UpdatePackagePath { get; }
    void SetUpdateState(ServerUpdateStates state);

    void CancelUpdate();

    /// <summary>
    /// Сделать бэкап и обновить, если возможно
    /// </summary>
    void ApplyUpdate();
}
