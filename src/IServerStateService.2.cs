/*
 * Holds a settable server state and a saveable snapshot. It offers load, save, refresh, apply and
 * delay calls, and runs an action under a given ServerStateAccess.
 */
using System;

using Gardalor;
using Gardalor.ClientServer;

public interface IServerStateService : IService
{
    ServerStates ServerState { get; set; }

    ServerStateSaveable StateSnapshot { get; }

    void Load();

    void SetDelay(int delay);

    void Save();

    void Apply(ServerStateAccess access);

    void Refresh();

    void ExecuteWithAccess(ServerStateAccess access, Action action);
}
