/*
 * Update service: request an update from a path, read its info and state, set the state, then
 * cancel or apply it.
 */
using Gardalor;
using Gardalor.ServerUpdate;

public interface IServerUpdateService : IService
{
    void RequestUpdate(string path);

    ServerUpdateInfo GetUpdateInfo();

    ServerUpdateStates ServerUpdateState { get; }

    string UpdateFilePath { get; }

    void SetUpdateState(ServerUpdateStates state);

    void CancelUpdate();

    void ApplyUpdate();
}
