/*
 * Contract for writing batches of raw frames of one channel into an archive, reporting a save
 * status.
 */
using System;

using Gardalor.Archiving.ArchiveExport;

public interface IArchiveFrameWriter : IDisposable, Gardalor.IConnectionHandle
{
    /// <summary>
    /// saveDependencies defaults to true; frames arrive as an array together with the rotation
    /// modes and the channel identity.
    /// </summary>
    SaveFrameStatus WriteFrame( bool isVideo, Gardalor.RealTimeFrameProviding.RawFrameWrapper[] frames, Gardalor.Config.RotationModes rotationModes, Guid srcId, string channelName, bool saveDependencies = true );
}
