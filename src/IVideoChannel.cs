using System;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Приемник данных.
/// </summary>
public interface IVideoChannel : IDisposable
{
    /// <summary>
    /// Gets the channel id
    /// </summary>
    Guid ChannelId { get; }

    /// <summary>
    /// ArchiveType and ArchiveReader together describe the archive this channel reads; both are
    /// read-only through this interface.
    /// </summary>
    ArchiveTypes ArchiveType { get; }

    IArchiveReader ArchiveReader { get; }

    /// <summary>
    /// Indicates that frame has come.
    /// </summary>
    void PushFrame(INullableTimeProvider timeProvider, IFrameArchiveWriter archiveWriter, IFrameSink frameSink, Guid sourceId);

    /// <summary>
    /// Синхронизация состояния, нужна только в режиме реплики
    /// </summary>
    void Synchronize();

    /// <summary>
    /// Informs that video frame is written. Can be used for MMP motion detection.
    /// </summary>
    /// <param name="rawFrame">a raw frame that is written into archive</param>
    void NotifyAboutRealtimeVideoFrame(RawFrameWrapper rawFrame);
}
