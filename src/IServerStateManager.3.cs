/*
 * A service holding the server state and its saveable form, with initialize, timeout, reset, save
 * and access operations. RunWithAccess runs an action under a given access.
 */
using Gardalor;
using System;

public interface IServerStateManager : IService
{
    ServerStates ServerState { get; set; }

    Gardalor.ClientServer.ServerStateSaveable StateSaveable { get; }

    void Initialize();

    void SetTimeout(int timeout);

    void Reset();

    void ApplyAccess(ServerStateAccess access);

    void Save();

    void RunWithAccess(ServerStateAccess access, Action action);
}
