/*
 * Service holding the server state and a saveable snapshot of it. It has Initialize, Start and
 * Stop calls and a timeout setter, and ExecuteWithAccess runs an action under a given access
 * level.
 */
using System;
using Gardalor;
using Gardalor.ClientServer;

public interface IServerStateService : IService
{
    ServerStates State { get; set; }
    ServerStateSaveable SaveableState { get; }
    void Initialize();
    void SetTimeout(int timeout);
    void Start();
    void SetAccess(ServerStateAccess access);
    void Stop();
    void ExecuteWithAccess(ServerStateAccess access, Action action);
}
