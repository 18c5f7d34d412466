/*
 * Service contract holding the server state and its saveable form. It has calls to reset, set a
 * level, refresh, restore from an access kind, save, and run an action under a given access.
 */
using Gardalor.ClientServer;
using System;

namespace Gardalor
{
    public interface IServerStateManager : Gardalor.IService
    {
        ServerStates ServerState { get; set; }
        ServerStateSaveable SaveableState { get; }

        void Reset();
        void SetLevel(int level);
        void Refresh();
        void Restore(ServerStateAccess access);
        void SaveState();
        void ExecuteWithState(ServerStateAccess access, Action action);
    }
}
