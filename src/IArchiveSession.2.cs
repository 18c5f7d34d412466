/*
 * A disposable session for one archive id and type. It queues a writer and frame source for each
 * channel, synchronizes them, and receives live video frames.
 */
using Gardalor.NewArchive;
using System;

public interface IArchiveSession : IDisposable
{
    Guid ArchiveId { get; }

    ArchiveTypes ArchiveType { get; }

    IFrameWriterStream ArchiveSource { get; }

    void Enqueue(ITimeProvider timeProvider, IArchiveFrameWriter frameWriter, IFrameSource frameSource, Guid channelId);

    void Synchronize();

    void NotifyAboutRealtimeVideoFrame(Gardalor.RealTimeFrameProviding.RawFrameWrapper rawFrame);
}
