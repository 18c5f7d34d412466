/*
 * Creates channel archive synchronizers that write frames into a given writer stream. The external
 * replication variant also takes an archive type and a replication scheduler.
 */
using System;

using Gardalor.Config;
using Gardalor.NewArchive;

public interface IReplicationFactory
{
	IChannelArchive CreateArchiveSynchronizer(Guid channelId, IArchiveFramesWriterStream archiveFramesWriterStream);

	IChannelArchive CreateExternalReplicationArchiveSynchronizer(Guid chanelId, IArchiveFramesWriterStream archiveFramesWriterStream, ArchiveTypes archiveType, ReplicationSheduler replicationSheduler);
}
