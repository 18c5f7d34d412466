/*
 * Factory for decoded video distributors fed by a raw frames provider. One variant yields
 * shared-memory image frames and the other yields GPU surfaces. Both take the same render size,
 * stream type, rotation, decoding info and scale quality. The factory also looks up a channel's
 * stream notifier and exposes channel events.
 */
using System;
using Gardalor;
using Gardalor.Config;
using Gardalor.DecodingProviding;
using Gardalor.RealTimeFrameProviding;

public interface IVideoDistributorFactory
{
    IDecodedVideoDistributor<IReferencedImageFrame> CreateSharedMemoryVideoDistributor(
        IRawFramesProvider rawFramesProvider, RenderSize renderSize,
        StreamTypes requestStreamType, RotationModes rotationMode,
        AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);

    IDecodedVideoDistributor<IDirectViewSurface> CreateGpuVideoDistributor(
        IRawFramesProvider rawFramesProvider, RenderSize renderSize,
        StreamTypes requestStreamType, RotationModes rotationMode,
        AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);

    IStreamNotifier GetDistributor(Guid channelId, bool create);
    IChannelEventSource ChannelEvents { get; }
}
