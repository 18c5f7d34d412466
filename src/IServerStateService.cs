/*
 * Service contract for server state: current and saveable state, Load and Save, restart and
 * priority, and access that is either applied directly or passed together with an action to
 * execute.
 */
using Gardalor;
using Gardalor.ClientServer;

public interface IServerStateService : IService
{
    /// <summary>
    /// Текущее состояние.
    /// </summary>
    ServerStates CurrentState { get; set; }

    ServerStateSaveable SaveableState { get; }

    void Load();

    void SetPriority(int state);

    void Save();

    void ApplyAccess(ServerStateAccess access);

    void Restart();

    void ExecuteWithAccess(ServerStateAccess access, System.Action action);
}
