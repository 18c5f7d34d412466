/// <summary>
/// Server update service: prepares from a package path, reports update info, state and status
/// message, sets the state, and applies or cancels.
/// </summary>
public interface IServerUpdateService : Gardalor.IService
{
    void Prepare(string packagePath);
    Gardalor.ServerUpdate.ServerUpdateInfo GetUpdateInfo();
    Gardalor.ServerUpdate.ServerUpdateStates ServerUpdateState { get; }
    string StatusMessage { get; }
    void SetState(Gardalor.ServerUpdate.ServerUpdateStates state);
    void Apply();
    void Cancel();
}
