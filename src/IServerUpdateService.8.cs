using Gardalor;
using Gardalor.ServerUpdate;

/// <summary>
/// Service for server updates: setters for path and state, getters for info, state and folder, plus
/// CheckForUpdates and ApplyUpdate.
/// </summary>
public interface IServerUpdateService : IService
{
    void SetUpdatePath(string path);
    ServerUpdateInfo GetUpdateInfo();
    ServerUpdateStates ServerUpdateState { get; }
    string UpdateFolder { get; }
    void SetUpdateState(ServerUpdateStates state);
    void CheckForUpdates();
    void ApplyUpdate();
}
