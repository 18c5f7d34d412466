/*
 * Builds channel archives bound to a channel id and a frame writer queue; the replication variant
 * also takes an archive type and a replication scheduler.
 */
using System;

public interface IArchiveSynchronizerFactory
{
	IChannelArchive CreateArchiveSynchronizer(Guid channelId, IFrameWriterQueue archiveFramesWriterStream);
	IChannelArchive CreateExternalReplicationArchiveSynchronizer(Guid chanelId, IFrameWriterQueue archiveFramesWriterStream, Gardalor.NewArchive.ArchiveTypes archiveType, Gardalor.Config.ReplicationSheduler replicationSheduler);
}
