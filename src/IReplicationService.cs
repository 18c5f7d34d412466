/*
 * Service for starting, stopping, pausing and resuming replication, along with queue, state and
 * replica upkeep and per-id checks.
 */
using System;
using System.Windows.Threading;
using Gardalor;

public interface IReplicationService : IService
{
    byte[] ReplicationPayload { get; set; }

    bool IsReplicationServer { get; set; }

    object ReplicationSource { get; }


    void StartReplication();

    void StopReplication();
    void PauseReplication();
    void ResumeReplication();

    void FlushReplicationQueue();

    void ResetReplicationState();

    void SynchronizeReplicas();

    void ValidateReplica();

    bool IsReplicated(Guid id);

    /// <summary>
    /// Works like IDispatcherScheduler.Schedule, but without a dispatch context argument.
    /// </summary>
    IPeriodicTask ScheduleReplicationTask(TimeSpan interval, DispatcherPriority priority, EventHandler handler);

    void DisposeReplicaSession();
}
