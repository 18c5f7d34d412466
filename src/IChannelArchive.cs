using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using System;

public interface IChannelArchive : IDisposable
{
    Guid ChannelId { get; }

    ArchiveTypes ArchiveType { get; }

    /// <summary>
    /// Queue that frames for this channel are written into.
    /// </summary>
    IFrameWriterQueue Archive { get; }

    /// <summary>
    /// Вызывается Аналайзером (на данный момент - всегда ServerEventReceiver), отвечающим за данный канал, при получении данных. Результат не определяем
    /// </summary>
    void WriteArchiveEntry(INullableTimeProvider archive, IArchiveFrameWriter sender, IRawFrameSource channelInfo, Guid sourceId);

    /// <summary>
    /// Brings the archive in line with what has been written.
    /// </summary>
    void Synchronize();

    void NotifyAboutRealtimeVideoFrame(RawFrameWrapper rawFrame);
}
