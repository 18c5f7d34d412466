/*
 * Service holding a settable server state and a saveable form of it, with start, stop, timeout and
 * reset operations, plus access control that can be applied directly or wrapped around an action.
 */
using System;
using Gardalor;
using Gardalor.ClientServer;

public interface IServerStateService : IService
{
    ServerStates State { get; set; }
    ServerStateSaveable StateSaveable { get; }
    void Start();
    void SetTimeout(int timeoutMs);
    void Stop();
    void ApplyAccess(ServerStateAccess access);
    void Reset();
    void RunWithAccess(ServerStateAccess access, Action action);
}
