/*
 * Creates archive channels that push synchronized frames into a given frame writer, either for
 * replication or for external replication with an archive type and schedule.
 */
using System;
using Gardalor.Config;
using Gardalor.NewArchive;

public interface IArchiveSynchronizerFactory
{
    IArchiveChannel CreateReplicationSynchronizer(Guid channelId, IFrameWriter writer);
    IArchiveChannel CreateExternalReplicationArchiveSynchronizer(Guid chanelId, IFrameWriter archiveFramesWriterStream, ArchiveTypes archiveType, ReplicationSheduler replicationSheduler);
}
