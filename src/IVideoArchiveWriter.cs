/*
 * A disposable connection handle that writes a batch of raw frames along with rotation, source and
 * channel data.
 */
using System;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Интерфейс записи архива  экспорта
/// </summary>
public interface IVideoArchiveWriter : IDisposable, Gardalor.IConnectionHandle
{
    /// <summary>
    /// Only the last two arguments are optional.
    /// </summary>
    SaveFrameStatus WriteFrame(bool isVideo, RawFrameWrapper[] frames, RotationModes rotationModes, Guid srcId, string channelName, bool saveDependencies = true, byte[]? fishEyeSettings = null);
}
