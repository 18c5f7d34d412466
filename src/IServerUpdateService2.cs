using Gardalor;

/// <summary>
/// Server self-update: begins from a local package file, reports state and status text, and can
/// cancel the update or restart afterwards.
/// </summary>
public interface IServerUpdateService2 : IService
{
    void BeginUpdate(string localFilePath);
    Gardalor.ServerUpdate.ServerUpdateInfo GetUpdateInfo();
    Gardalor.ServerUpdate.ServerUpdateStates ServerUpdateState { get; }
    string StatusText { get; }
    void SetUpdateState(Gardalor.ServerUpdate.ServerUpdateStates newState);
    void CancelUpdate();
    void RestartAfterUpdate();
}
