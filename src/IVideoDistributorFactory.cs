/*
 * Builds decoded video distributors over a raw frames provider. One kind yields decoded video
 * frames and the other yields direct-view GPU sources. Both take render size, stream type,
 * rotation, extra decoding info and scale quality. It also returns a channel stream handle,
 * optionally subscribing to real-time frames, and exposes device change notifications.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.DecodingProviding;
using Gardalor.RealTimeFrameProviding;
using System;

public interface IVideoDistributorFactory
{
    IDecodedVideoDistributor<IDecodedVideoFrame> CreateSharedMemoryVideoDistributor(IRawFramesProvider rawFramesProvider, Int32Size renderSize, StreamTypes requestStreamType, RotationModes rotationMode, AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);
    IDecodedVideoDistributor<IDirectViewSource> CreateGpuVideoDistributor(IRawFramesProvider rawFramesProvider, Int32Size renderSize, StreamTypes requestStreamType, RotationModes rotationMode, AdditionalDecodingInfo additionalDecodingInfo, IppScaleQuality scaleQuality);

    IChannelStream GetVideoStreamHandle(Guid channelId, bool realTimeFramesSubscribing);

    IDeviceChangeNotifier DistributorEvents { get; }
}
