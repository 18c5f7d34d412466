/*
 * Writes a batch of raw frames for one source, with rotation and channel name, and returns a save
 * status. Dependencies are saved unless saveDependencies is passed as false.
 */
using Gardalor.Archiving.ArchiveExport;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System;

public interface IFrameWriter : IDisposable, IConnection
{
    SaveFrameStatus WriteFrame(bool isVideo, RawFrameWrapper[] frames, RotationModes rotationModes, Guid srcId, string channelName, bool saveDependencies = true);
}
