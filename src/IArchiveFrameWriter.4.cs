/*
 * Disposable writer that is also an ISessionHandle; it takes a batch of raw frames for one source
 * and channel, with rotation and a dependency flag, and returns a SaveFrameStatus.
 */
using System;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public interface IArchiveFrameWriter : IDisposable, ISessionHandle
{
    SaveFrameStatus WriteFrame(bool isVideo, RawFrameWrapper[] frames, RotationModes rotationModes,
        Guid srcId, string channelName, bool saveDependencies = true);
}
