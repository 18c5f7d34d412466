/*
 * Factory for IArchiveReplicationSynchronizer instances, each built from a channel Guid and an
 * IFrameWriter stream.
 */
using Gardalor.Config;
using Gardalor.NewArchive;
using System;

public interface IArchiveSynchronizerFactory
{
    IArchiveReplicationSynchronizer CreateArchiveSynchronizer( Guid channelId, IFrameWriter archiveFramesWriterStream);
    /// <summary>
    /// The external-replication variant also takes the ArchiveTypes value and a
    /// ReplicationSheduler.
    /// </summary>
    IArchiveReplicationSynchronizer CreateExternalReplicationArchiveSynchronizer(Guid chanelId, IFrameWriter archiveFramesWriterStream, ArchiveTypes archiveType, ReplicationSheduler replicationSheduler);
}
