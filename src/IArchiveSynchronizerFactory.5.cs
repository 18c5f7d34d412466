/*
 * Factory for archive channel readers that work on one channel and write through an IFrameWriter2.
 * One method returns a plain synchronizer; the other builds an external replication synchronizer
 * that also takes an archive type and a replication scheduler.
 */
using System;
using Gardalor.Config;
using Gardalor.NewArchive;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IArchiveSynchronizerFactory
{
    IArchiveChannelReader GetSynchronizer(
        Guid channelId, 
        IFrameWriter2 writer);

    IArchiveChannelReader CreateExternalReplicationArchiveSynchronizer(
        Guid chanelId, 
        IFrameWriter2 archiveFramesWriterStream, 
        ArchiveTypes archiveType, 
        ReplicationSheduler replicationSheduler);
}
#pragma warning restore 1591
