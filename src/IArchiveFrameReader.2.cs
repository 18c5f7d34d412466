/*
 * Disposable, closable reader that finds archive positions per channel and media kind, either by
 * time or from an earlier position, and reads the frame there.
 */
using System;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

public interface IArchiveFrameReader: IDisposable, IClosableResource {
	ArchivePos FindPosition(Guid channelId, bool isVideo, DateTime time, bool forward);
	ArchivePos FindNextPosition(Guid channelId, bool isVideo, ArchivePos position, bool forward, bool onlyKeyFrames);
	FrameRef TryReadFrame(Guid channelId, bool isVideo, ArchivePos framePos, bool randomRead = true);
}
