/// <summary>
/// Creates real-time archive channels that synchronize a channel's replication into a frame writer.
/// The external variant also takes an archive type and a replication schedule.
/// </summary>
public interface IReplicationSynchronizerFactory {
    IRealTimeArchiveChannel CreateReplicationArchiveSynchronizer(System.Guid channelId, IFrameWriter frameWriter);

    IRealTimeArchiveChannel CreateExternalReplicationArchiveSynchronizer(System.Guid chanelId, IFrameWriter archiveFramesWriterStream, Gardalor.NewArchive.ArchiveTypes archiveType, Gardalor.Config.ReplicationSheduler replicationSheduler);
}
