/*
 * Server update service that is configured from a settings string, reports update info, state and
 * version, sets the state, and starts or cancels an update.
 */
using Gardalor;
using Gardalor.ServerUpdate;

public interface IServerUpdateService : IService
{
    void Configure(string settings);

    ServerUpdateInfo GetUpdateInfo();

    ServerUpdateStates ServerUpdateState { get; }

    string UpdateVersion { get; }

    void SetUpdateState(ServerUpdateStates state);

    void StartUpdate();

    void CancelUpdate();
}
