/*
 * Disposable sink tied to one archive id and type that exposes a target frame buffer. A receiver
 * is attached with its date provider, frame writer, notifier and id. Live frames are pushed in
 * through NotifyAboutRealtimeVideoFrame.
 */
using System;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public interface IRealtimeVideoSink : IDisposable
{
    Guid ArchiveId { get; }

    ArchiveTypes ArchiveType { get; }

    IFrameBuffer Target { get; }

    void AttachReceiver(IDateProvider dateProvider, IArchiveFrameWriter frameSink, IFrameNotifier frameNotifier, Guid receiverId);

    void Synchronize();

    void NotifyAboutRealtimeVideoFrame(RawFrameWrapper rawFrame);
}
