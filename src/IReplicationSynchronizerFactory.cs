/*
 * Builds channel synchronizers over an archive reader: a plain one, and one for external
 * replication that also takes the archive type and a replication scheduler.
 */
using System;
using Gardalor.Archiving;
using Gardalor.Frames.Archive.Replicator;
using Gardalor.NewArchive;
using Gardalor.Config;

public interface IReplicationSynchronizerFactory
{
    IVideoChannel CreateSynchronizer(Guid channelId, IArchiveReader archiveReader);
    IVideoChannel CreateExternalReplicationArchiveSynchronizer(Guid chanelId, IArchiveReader archiveFramesWriterStream, ArchiveTypes archiveType, ReplicationSheduler replicationSheduler);
}
