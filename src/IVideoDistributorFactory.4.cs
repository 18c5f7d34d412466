/*
 * Creates decoded video distributors for a raw frame provider, using either shared memory or the
 * GPU. Both are configured with render size, requested stream type, rotation, additional decoding
 * info and scale quality. It also returns a distributor by channel id and video flag, and exposes
 * a Decoders notifier.
 */
using System;
using Gardalor;
using Gardalor.Config;
using Gardalor.DecodingProviding;
using Gardalor.RealTimeFrameProviding;

public interface IVideoDistributorFactory
{
    IDecodedVideoDistributor<ISharedVideoFrame> CreateSharedMemoryVideoDistributor(IRawFramesProvider rawFramesProvider, RenderSize renderSize, StreamTypes requestStreamType, RotationModes rotationMode, AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);

    IDecodedVideoDistributor<IGpuVideoFrame> CreateGpuVideoDistributor(IRawFramesProvider rawFramesProvider, RenderSize renderSize, StreamTypes requestStreamType, RotationModes rotationMode, AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);

    VideoDistributor GetDistributor(Guid channelId, bool isVideo);

    IIdentityNotifier Decoders { get; }
}
