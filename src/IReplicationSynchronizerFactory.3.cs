/*
 * Creates replication synchronizers over an IAsyncFrameWriter, either from an id alone or, for
 * external archives, with an archive type and a scheduler.
 */
using System;
using Gardalor.Config;
using Gardalor.NewArchive;

public interface IReplicationSynchronizerFactory
{
    ReplicationSynchronizer CreateSynchronizer(Guid id, IAsyncFrameWriter connectionPipe);

    ReplicationSynchronizer CreateExternalReplicationArchiveSynchronizer(Guid chanelId, IAsyncFrameWriter archiveFramesWriterStream, ArchiveTypes archiveType, ReplicationSheduler replicationSheduler);
}
