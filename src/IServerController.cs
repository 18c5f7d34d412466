/*
 * Service for the server lifecycle: it can initialize, start, stop and reconnect with a timeout in
 * milliseconds. It also holds a read-write server state and a state store, and it can change
 * access or run an action under a given access.
 */
#region

using System;
using Gardalor;
using Gardalor.ClientServer;

#endregion

public interface IServerController : IService
{
    ServerStates ServerState { get; set; }
    ServerStateSaveable StateStore { get; }

    void Start();
    void Reconnect(int timeoutMs);
    void Stop();
    void ChangeStateAccess(ServerStateAccess access);
    void Initialize();
    void RunWithAccess(ServerStateAccess access, Action action);
}
