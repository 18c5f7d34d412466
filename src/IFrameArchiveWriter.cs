/*
 * Writes a batch of raw frames, either video or not, with a rotation mode, source id and channel
 * name, and returns a save status. saveDependencies defaults to true. The writer is both
 * disposable and closable.
 */
#region

using System;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

#endregion

public interface IFrameArchiveWriter : IDisposable, IClosableResource
{
    Gardalor.Archiving.ArchiveExport.SaveFrameStatus WriteFrame(bool isVideo, RawFrameWrapper[] frames, RotationModes rotationModes, Guid srcId, string channelName,
        bool saveDependencies = true);
}
