/*
 * Disposable archive session exposing its id, type and an IFrameWriter2. Subscribe takes a
 * start-time provider, frame writer, frame source and channel id together.
 */
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using System;

public interface IArchiveSession : IDisposable
{
    Guid ArchiveId { get; }
    ArchiveTypes ArchiveType { get; }
    IFrameWriter2 ArchiveReader { get; }
    void Subscribe(IStartTimeProvider startTimeProvider, IArchiveFrameWriter frameWriter,
    IFrameSource frameSource, Guid channelId);
    void Synchronize();
    void NotifyAboutRealtimeVideoFrame(RawFrameWrapper rawFrame);
}
