/*
 * Disposable replication synchronizer identified by an archive Guid and an ArchiveTypes value,
 * exposing its IFrameWriter stream. StartReplication receives the timestamp provider, writer,
 * frame provider and channel; Synchronize and realtime frame notifications then drive it.
 */
using System;
using Gardalor.Config;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public interface IArchiveReplicationSynchronizer: IDisposable
{
    Guid ArchiveId { get; }
    ArchiveTypes ArchiveType { get; }
    IFrameWriter FramesWriterStream { get;  }
    void StartReplication(IOptionalTimestampProvider timestampProvider, IRawFrameArchiveWriter archiveWriter, IFrameProvider frameProvider, Guid channelId);
    void Synchronize();

    void NotifyAboutRealtimeVideoFrame(RawFrameWrapper rawFrame);
}
