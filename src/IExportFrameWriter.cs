/*
 * Export sink that writes batches of video or non-video frames with rotation, source id and
 * channel name. It returns a SaveFrameStatus.
 */
using System;
using Gardalor;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public interface IExportFrameWriter : IDisposable, IFrameSink2
{
    /// <summary>
    /// saveDependencies defaults to true and fishEyeSettings to null.
    /// </summary>
    SaveFrameStatus WriteFrame(bool isVideo, RawFrameWrapper[] frames,
        RotationModes rotationModes, Guid srcId, string channelName,
        bool saveDependencies = true, byte[] fishEyeSettings = null);
}
