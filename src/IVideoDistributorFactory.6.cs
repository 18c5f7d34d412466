/*
 * Creates decoded-video distributors for a raw frames provider. One kind delivers frames in shared
 * memory and the other delivers direct-view GPU sources. Both creators take the same render size,
 * stream type, rotation, extra decoding info and scale quality. Decoding statistics are exposed
 * separately.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.DecodingProviding;
using Gardalor.RealTimeFrameProviding;
using System;

public interface IVideoDistributorFactory
{
    IDecodedVideoDistributor<ISharedMemoryVideoFrame> CreateSharedMemoryVideoDistributor(
        IRawFramesProvider rawFramesProvider,
        RenderSize renderSize,
        StreamTypes requestStreamType,
        RotationModes rotationMode,
        AdditionalDecodingInfo additionalDecodingInfo,
        IppScaleQuality scaleQuality);

    IDecodedVideoDistributor<IDirectViewSource> CreateGpuVideoDistributor(
        IRawFramesProvider rawFramesProvider,
        RenderSize renderSize,
        StreamTypes requestStreamType,
        RotationModes rotationMode,
        AdditionalDecodingInfo additionalDecodingInfo,
        IppScaleQuality scaleQuality);

    /// <summary>
    /// Looks up a per-channel connection, and the create flag is passed through to the
    /// implementation.
    /// </summary>
    IConnection GetDistributor(Guid channelId, bool create);

    IServerIdNotifier DecodingStatistics { get; }
}
