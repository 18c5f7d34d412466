using System;
using Gardalor;

/// <summary>
/// Holds the server state; writes are guarded through ServerStateAccess, and RunWithAccess runs the
/// callback under the given access.
/// </summary>
public interface IServerStateHolder : IService
{
    ServerStates ServerState { get; set; }
    Gardalor.ClientServer.ServerStateSaveable SavedState { get; }

    void Reset();
    void SetStateCode(int versionValue);
    void Activate();

    void SetAccess(ServerStateAccess writeBlock);

    void Deactivate();

    void RunWithAccess(ServerStateAccess writeBlock, Action newStateChanged);
}
