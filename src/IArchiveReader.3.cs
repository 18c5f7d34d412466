/// <summary>
/// Disposable, seekable archive reader addressed by channel and a video flag. It seeks by time or
/// relative to a position, then reads the frame at a returned position.
/// </summary>
public interface IArchiveReader : System.IDisposable, ISeekableSource {
    Gardalor.Archiving.ArchivePos SeekByTime(System.Guid channelId, bool isVideo, System.DateTime time, bool returnNearestPos);
    Gardalor.Archiving.ArchivePos SeekByPosition(System.Guid channelId, bool isVideo, Gardalor.Archiving.ArchivePos position, bool forward, bool includeCurrent);

    Gardalor.RealTimeFrameProviding.FrameRef TryReadFrame(System.Guid channelId, bool isVideo, Gardalor.Archiving.ArchivePos framePos, bool randomRead = true);
}
