/*
 * Closable, disposable writer whose one call writes frames with rotation, source id and channel
 * name, returning a save status.
 */
using System;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public interface IFrameWriter : IDisposable, IClosableResource
{
    /// <summary>
    /// saveDependencies defaults to true when callers omit it.
    /// </summary>
    SaveFrameStatus WriteFrame(bool isVideo, RawFrameWrapper[] frames, RotationModes rotationModes, Guid srcId, string channelName, bool saveDependencies = true);
}
