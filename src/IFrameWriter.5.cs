/*
 * Disposable, seekable writer that stores a batch of raw frames for one stream, with rotation,
 * source id and channel name, and returns a save status. Dependencies are saved unless
 * saveDependencies is false.
 */
using System;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IFrameWriter :
    IDisposable,
    ISeekableSource
{
    SaveFrameStatus WriteFrame(
        bool isVideo,
        RawFrameWrapper[] frames,
        RotationModes rotationModes,
        Guid srcId,
        string channelName,
        bool saveDependencies = true);
}
#pragma warning restore 1591
