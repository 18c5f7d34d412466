/*
 * Creates decoded-video distributors over a raw frame provider. One variant yields
 * IReferencedFrame items for shared memory and the other yields IDirectViewBufferSource items for
 * the GPU path. Both take a render size, stream type, rotation, extra decoding info and scale
 * quality. The factory also returns a per-channel session handle and exposes a settings notifier.
 */
using System;

using Gardalor;
using Gardalor.Config;
using Gardalor.DecodingProviding;
using Gardalor.RealTimeFrameProviding;

public interface IVideoDistributorFactory
{
    IDecodedVideoDistributor<IReferencedFrame> CreateSharedMemoryVideoDistributor(IRawFramesProvider rawFramesProvider, RenderSize renderSize, StreamTypes requestStreamType, RotationModes rotationMode, AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);

    IDecodedVideoDistributor<IDirectViewBufferSource> CreateGpuVideoDistributor(IRawFramesProvider rawFramesProvider, RenderSize renderSize, StreamTypes requestStreamType, RotationModes rotationMode, AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);

    ISessionHandle GetDistributor(Guid channelId, bool create);

    ISessionNotifier Settings { get; }
}
