using System;
using Gardalor.Config;

public interface IArchiveWriter : IDisposable, IClosableResource
{
    /// <summary>
    /// The saveDependencies flag defaults to true, so callers that omit it get the default
    /// behaviour of the writer.
    /// </summary>
    Gardalor.Archiving.ArchiveExport.SaveFrameStatus WriteFrame(Boolean isVideo, Gardalor.RealTimeFrameProviding.RawFrameWrapper[] frames, RotationModes rotationModes, Guid srcId, String channelName, Boolean saveDependencies = true);
}
