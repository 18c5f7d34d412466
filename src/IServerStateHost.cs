/*
 * Service holding the server's state value and its saveable state data. It offers start, priority,
 * refresh and flush operations, plus applying an access level or running an action under one.
 */
using Gardalor;
using Gardalor.ClientServer;

public interface IServerStateHost : IService
{
    ServerStates State { get; set; }

    ServerStateSaveable StateData { get; }

    void Start();

    void SetPriority(int priority);

    void Refresh();

    void ApplyAccess(ServerStateAccess access);

    void Flush();

    void RunWithAccess(ServerStateAccess access, System.Action action);
}
