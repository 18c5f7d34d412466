/*
 * Disposable archive reader for one channel that exposes its archive type and writer; Subscribe
 * takes a time provider, frame consumer and frame source, and real-time frames are passed in one
 * at a time.
 */
using System;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public interface IArchiveChannelReader : IDisposable
{
    Guid ChannelId { get; }

    ArchiveTypes ArchiveType { get; }

    IFrameWriter2 Archive { get; }

    void Subscribe(ITimeProvider timeProvider, IFrameArchiveWriter frameConsumer, IFrameSource frameSource, Guid channelId);

    void Synchronize();

    void NotifyAboutRealtimeVideoFrame(RawFrameWrapper rawFrame);
}
