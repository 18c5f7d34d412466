/*
 * Service with a settable server state and a saveable store, supporting reload, restart and stop;
 * ExecuteWithAccess runs an action under a given access.
 */
using System;
using Gardalor;
using Gardalor.ClientServer;

/// <summary>
/// Класс инкапсулирующий все состояние сервера Media Commutator
/// </summary>
public interface IServerStateManager : IService
{
    ServerStates ServerState { get; set; }

    ServerStateSaveable StateStore { get; }

    void Reload();

    void UpdateState(int value);

    void Restart();
    void SetAccess(ServerStateAccess access);
    void Stop();
    void ExecuteWithAccess(ServerStateAccess access, Action action);
}
