using System;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Интерфейс объекта, записывающего в выходной поток
/// </summary>
public interface IRealTimeArchiveChannel : IDisposable {
    Guid ChannelId { get; }
    ArchiveTypes ArchiveType { get; }
    /// <summary>
    /// This member is typed IFrameWriter, so it writes frames for this channel's ArchiveType.
    /// </summary>
    IFrameWriter ArchiveReader { get; }
    /// <summary>
    /// The request combines a time source, a target writer and a frame source under one id.
    /// </summary>
    void EnqueueFrameRequest(IDateTimeProvider frame,
        IArchiveWriter chunk, IFrameSource videoFrame, Guid id);
    /// <summary>
    /// Synchronize is kept apart from enqueueing, so queued requests are not said to be finished
    /// until it is called.
    /// </summary>
    void Synchronize();

    /// <summary>
    /// Уведомить о том что для устройства поступил новый кадр видео
    /// </summary>
    /// <param name="rawFrame"></param>
    void NotifyAboutRealtimeVideoFrame(RawFrameWrapper rawFrame);
}
