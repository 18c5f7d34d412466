/*
 * Service for a replication node. It exposes payload bytes, a server flag and read-only state, and
 * offers lifecycle and maintenance operations. It checks whether a replica is online and creates
 * periodic tasks from an interval, a WPF dispatcher priority and an event handler.
 */
using Gardalor;
using System;
using System.Windows.Threading;

public interface IReplicationNode : IService
{
    byte[] ReplicationPayload { get; set; }
    bool IsReplicationServer { get; set; }
    object ReplicationState { get; }

    void PauseReplication();
    void ResumeReplication();
    void RestartReplication();
    void FlushReplication();
    void SyncReplication();
    void CheckReplication();
    void ValidateReplication();
    void CompactReplication();
    bool IsReplicaOnline(Guid replicaId);
    IPeriodicTask CreatePeriodicTask(TimeSpan interval, DispatcherPriority priority, EventHandler callback);
    void ReloadReplication();
}
